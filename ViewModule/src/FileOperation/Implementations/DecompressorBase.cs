using System;
using System.Threading;
using System.Threading.Tasks;
using ViewModule.FileOperation.Interfaces;
using ViewModule.FileOperation.Options;

namespace ViewModule.FileOperation.Implementations
{
    public class DecompressorBase<TOptions> : IDisposable, IDecompressor<TOptions> where TOptions : BaseOptions, new()
    {
        /// <summary>
        /// 操作选项
        /// </summary>
        public TOptions Option { get; private set; }

        /// <summary>
        /// 任务取消令牌源
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; set; }

        public virtual Task Decompress()
        {
            // Option is set only through ConfigureOptions.
            if (Option is null) throw new ArgumentException("参数Option未设置");
            // The options' source, which each run brings new, so the progress dialog's cancel
            // reaches extraction and a cancel from an earlier run does not carry over.
            CancellationTokenSource = Option.CancellationTokenSource;
            return Task.CompletedTask;
        }

        public void ConfigureOptions(Func<TOptions, TOptions> func = null)
        {
            // Without a func, Option stays null and Decompress throws.
            Option = func?.Invoke(new TOptions());
        }

        /// <summary>
        /// 取消操作
        /// </summary>
        public void Cancel()
        {
            // Has no effect before the first Decompress.
            CancellationTokenSource?.Cancel();
        }

        public void Dispose()
        {
            CancellationTokenSource?.Dispose();
        }
    }
}
