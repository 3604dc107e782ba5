/*
 * Shared base for compressors: it resolves AppSettingInfo from the Prism container when
 * constructed, holds the TOptions built by ConfigureOptions, and offers a run that pairs real work
 * with simulated progress. ConfigureOptions must come first, since the base Compress throws while
 * Option is null. Cancel and Dispose both act on the options' CancellationTokenSource, so Cancel
 * must not follow Dispose.
 */
using System;
using Torlavex.Analysis.Models;
using Prism.Ioc;
using ViewModule.Extensions;
using ViewModule.Utils;
using System.Threading;
using System.Threading.Tasks;
using Common.Enums;
using Common.Models;
using PluginCommon.Extensions;
using ViewModule.FileOperation.Interfaces;
using ViewModule.FileOperation.Options;

namespace ViewModule.FileOperation.Implementations;

public abstract class CompressorBase<TOptions> : IDisposable,ICompressor<TOptions> where TOptions : BaseOptions, new()
{
    
    protected readonly AppSettingInfo AppSettingInfo = ContainerLocator.Container.Resolve<AppSettingInfo>();
    public TOptions Option { get; protected set; }
    public virtual Task Compress()
    {
        if(Option == null) throw new ArgumentException("参数Option未设置");
        return Task.CompletedTask;
    }

    /// <summary>
    /// 构造模拟执行任务（用于监听进度模拟执行）
    /// </summary>
    public virtual async Task ProcessSimulationAsync(Func<Action<string>, CancellationToken, Task> process,
        Func<int, string, Task> progress = null)
    {
        _name = "";
        try
        {
            // The process reports a display name through this setter, which the ticker reads from
            // _name on each step.
            var processTask = process(name => _name = name, Option?.CancellationTokenSource?.Token ?? CancellationToken.None);
            var progressTask = SimulateProgress(progress);
        
            await Task.WhenAny(processTask, progressTask).ConfigureAwait(false);
            // The method waits for the process either way; the ticker stopping at 95 does not end
            // it early.
            await processTask.ConfigureAwait(false);
        
            // Cancelling here stops the ticker, and it leaves this Option's token cancelled for
            // any later use.
            Option?.CancellationTokenSource?.Cancel();
        }
        catch (OperationCanceledException ex) when (ex.CancellationToken.IsCancellationRequested)
        {
        }
        catch (Exception ex)
        {
            // A failed run is reported, not taken for a finished one.
            Option?.Exception?.Invoke(ex);
            Option?.OperationCompleted?.Invoke(false);
        }
    }

    private volatile string _name = "";

    /// <summary>
    /// 模拟进度
    /// </summary>
    private async Task SimulateProgress(Func<int, string, Task> progressCallback)
    {
        int progress = 0;

        try
        {
            while (progress < 95)
            {
                Option?.CancellationTokenSource?.Token.ThrowIfCancellationRequested();

                // Steps of 3 reach 93 after 31 ticks and 95 on the 32nd, about 6.4 seconds at 200
                // ms each.
                progress = Math.Min(progress + 3, 95);

                if (progressCallback != null)
                    await progressCallback(progress, _name).ConfigureAwait(false);
                await Task.Delay(200, Option?.CancellationTokenSource?.Token ?? CancellationToken.None).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// 配置Option参数
    /// </summary>
    public void ConfigureOptions(Func<TOptions,TOptions> func = null)
    {
        // A null func leaves Option null; each call makes a new options object with a fresh
        // RequestId and token source.
        Option = func?.Invoke(new TOptions());
    }
    
    /// <summary>
    /// 取消
    /// </summary>
    public void Cancel()
    {
        Option?.CancellationTokenSource?.Cancel();
    }
    
    /// <summary>
    /// 取消资源释放
    /// </summary>
    public void Dispose()
    {
        Option?.CancellationTokenSource?.Dispose();
    }
}
