/*
 * Keeps the trial counters in a single lazily created instance and raises PropertyChanged whenever
 * either remaining count is set, so bindings update. RecordUseTime increments a per-key counter in
 * the application's local store and lowers the remaining free uses, never below zero.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Torlavex.AppBase;

namespace ViewModule.Utils;

public class TrialCountManage:INotifyPropertyChanged
{
    /// <summary>
    /// Lazy creates the one instance on the first access to Current, and that creation is
    /// thread-safe by default.
    /// </summary>
    private static readonly Lazy<TrialCountManage> _instance = new(() => new TrialCountManage());

    private int _remainingAdViews = 0;
    private int _remainingFreeUses = 0;

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public static TrialCountManage Current => _instance.Value;

    public int RemainingAdViews
    {
        get => _remainingAdViews;
        // PropertyChanged is raised even when the value does not change.
        set
        {
            _remainingAdViews = value;
            OnPropertyChanged();
        }
    }

    public int RemainingFreeUses
    {
        get => _remainingFreeUses;
        set
        {
            _remainingFreeUses = value;
            OnPropertyChanged();
        }
    }

    public int MaxAdRewardedExperiences { get; set; } = 3;

    /// <summary>
    /// TrialCount is a plain field, so changing it raises no PropertyChanged.
    /// </summary>
    public int TrialCount =  3;

    public void RecordUseTime(string key)
    {
        // The stored count for the key starts from 0 when the key has none; a stored 2 is saved
        // back as 3.
        var count = AppManager.Current.DataManager.LocalStore.GetOrCreate(key, ()=>0);
        AppManager.Current.DataManager.LocalStore.Set(key, ++count);

        // The count is clamped at zero, so 3 becomes 2 and 0 stays 0.
        RemainingFreeUses = Math.Max(RemainingFreeUses - 1, 0);
    }
}
