/*
 * One compressed application's record, stored in LiteDB by its ObjectId and bound to the UI
 * through MVVM Light.
 */
using System;
using GalaSoft.MvvmLight;
using LiteDB;

namespace ViewModule.Models;

/// <summary>
/// 软件压缩记录
/// </summary>
public class SoftwareCompressRecordModel : ViewModelBase
{
    [BsonId]
    public ObjectId Id { get; set; }

    public string AppIcon { get; set; }
    public string AppName { get; set; }
    public string AppPath { get; set; }
    public DateTime DateTime { get; set; }

    [BsonIgnore]
    private bool isProcessing;
    public bool IsProcessing
    {
        get { return isProcessing; }
        // Set raises PropertyChanged only when the value actually changes; the other properties
        // raise no notification.
        set { Set(ref isProcessing, value); }
    }
}
