/*
 * Sends custom analytics events through AppManager.Current.Analysis, each as a CustomEventData
 * with a name and optional string parameters.
 */
using Torlavex.Analysis.Models;
using Torlavex.AppBase;

namespace TorlaVex.Utils
{
    public static class Analyse
    {
        public static void SendDecompressEvent(string eventName, string location, string format = null)
        {
            var data = new CustomEventData()
            {
                EventName = eventName,
                Params = new CustomEventParams() { { "event_location", location } }
            };
            // unzip_format is added only for a non-blank format, so a null, empty or whitespace
            // format sends event_location alone.
            if (!string.IsNullOrWhiteSpace(format))
                data.Params.Add("unzip_format", format);
            AppManager.Current.Analysis.SendEvent(data);
        }

        /// <summary>
        /// 上传按钮点击统计
        /// </summary>
        public static void SendButtonEvent(string location, string op)
        {
            // Every click is sent under the fixed name ButtonClick, with location and op as
            // parameters.
            var customEvent = new CustomEventData
            {
                EventName = "ButtonClick",
                Params = new CustomEventParams
                {
                    { "location", location },
                    { "op", op },
                }
            };
            AppManager.Current.Analysis.SendEvent(customEvent);
        }

        /// <summary>
        /// 上传事件
        /// </summary>
        public static void ReportEvent(string eventName)
        {
            // Sends the event name only, with no Params set.
            AppManager.Current.Analysis.SendEvent(new CustomEventData
            {
                EventName = eventName
            });
        }
    }
}
