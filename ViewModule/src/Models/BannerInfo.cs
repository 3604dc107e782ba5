/*
 * Holds a banner's name, enabled flag, optional ISO-formatted start and end times and description,
 * and adjusts the end time after JSON deserialization.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Runtime.Serialization;

namespace ViewModule.Models;

public class BannerInfo
{
    public string Name { get; set; }

    public bool Enable { get; set; }

    [JsonConverter(typeof(IsoDateTimeConverter))]
    public DateTime? Start { get; set; }

    [JsonConverter(typeof(IsoDateTimeConverter))]
    public DateTime? End { get; set; }

    public string Description { get; set; }

    /// <summary>
    /// 反序列化之后轻轻结束日期时间小于开始时间后对结束时间加上一年
    /// </summary>
    /// <param name="context"></param>
    [OnDeserialized]
    internal void OnDeserialized(StreamingContext context)
    {
        // The lifted comparison is false when either value is null, so nothing changes then; an
        // end in January before a December start moves into the next year.
        if (End < Start)
        {
            End = End?.AddYears(1);
        }
    }
}
