using System.Collections.Concurrent;
using Torlavex.Analysis.Models;
using ViewModule.Enums;

namespace ViewModule.FileOperation.Options;

/// <summary>
/// 选项，参数基类
/// </summary>
public class BaseOptions
{
    /// <summary>
    /// 请求唯一Id
    /// </summary>
    public string RequestId { get; } = Guid.NewGuid().ToString("N");
    
    /// <summary>
    /// 操作模式
    /// </summary>
    public OperationMode? OperationMode { get; set; }

    /// <summary>
    /// Starts as true for every new options object.
    /// </summary>
    public bool? IsExplore { get; set; } = true;
    
    /// <summary>
    /// 取消令牌
    /// </summary>
    public CancellationTokenSource CancellationTokenSource { get; private set; }= new CancellationTokenSource();
    /// <summary>
    /// 源文件名
    /// </summary>
    public string[] SourceNames { get; set; }

    /// <summary>
    /// 成功文件名列表
    /// </summary>
    public ConcurrentBag<string> SuccessNames { get; set; }

    /// <summary>
    /// 密码
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// 输出目录
    /// </summary>
    public string Output { get; set; }

    /// <summary>
    /// 原始文件删除
    /// </summary>
    public bool DeleteSourceFile { get; set; }

    /// <summary>
    /// 处理完成,true表示成功，false表示失败
    /// </summary>
    public Action<bool> OperationCompleted { get; set; }

    /// <summary>
    /// 项目处理完成,参数3：true表示成功，false表示失败
    /// </summary>
    public Action<bool, string, string> ItemCompleted { get; set; }

    /// <summary>
    /// 进度
    /// </summary>
    public Action<int, string> Progress { get; set; }

    /// <summary>
    /// Receives analytics events. Compressor sends its e_file_cp steps and compress_finish through
    /// it, so a null value sends nothing.
    /// </summary>
    public Action<CustomEventData> SendBurialPoint { get; set; }

    /// <summary>
    /// Receives error text. Compressor passes 7-Zip errors here, except wrong-password messages.
    /// </summary>
    public Action<string> Error { get; set; }

    /// <summary>
    /// 异常
    /// </summary>
    public Action<Exception> Exception { get; set; }
}
