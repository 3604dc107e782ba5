/*
 * Persists typed values as files, one file per key, under a per-app folder. Each file holds a
 * DataWrapper serialized to JSON and passed through the ToBase64 extension. Set writes a wrapper
 * with an optional UTC expiry. Get reverses this, returning the caller's default for a missing,
 * unreadable, mismatched or expired entry, while Exists also deletes an expired file. The
 * GetOrCreate overloads are built on Exists, Get and Set. One ReaderWriterLockSlim per instance
 * orders file reads and writes.
 */
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using TorlaVex.Extensions;
using TorlaVex.Models;

namespace TorlaVex.Stores
{
    /// <summary>
    /// 本地沙盒，存储路径：%LocalAppData%\{PackageName}_{Platform}\Stores
    /// </summary>
    public class LocalStore
    {
        private readonly string _workspace;
        private readonly JsonSerializerSettings _serializerSettings;
        /// <summary>
        /// Coordinates only calls made through this instance. Another LocalStore on the same
        /// folder, or another process, does not take this lock.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock;

        private static readonly Lazy<LocalStore> Lazy = new(() =>
        {
            // For example "windows.torlavex.unzip_ZipWindowsNoPayDu" under LocalAppData. It is
            // computed once, on first Instance access.
            var workspace = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                $"{AppInfo.Instance.PackageName}_{AppInfo.Instance.Platform}",
                "Stores");
            if (!Directory.Exists(workspace))
                Directory.CreateDirectory(workspace);

            return new LocalStore(workspace);
        });

        /// <summary>
        /// Public, so a store can point at any folder. Unlike Instance, it does not create the
        /// folder; GetFilePath does that on first use.
        /// </summary>
        public LocalStore(string workspace)
        {
            _lock = new ReaderWriterLockSlim();
            _serializerSettings = new JsonSerializerSettings();
            _workspace = workspace;
        }

        /// <summary>
        /// 单例
        /// </summary>
        public static LocalStore Instance => Lazy.Value;

        /// <summary>
        /// The key is used as the file name as is, so it must be valid as a file name. The folder
        /// is recreated here if it was removed after start-up.
        /// </summary>
        private string GetFilePath(string key)
        {
            if (!Directory.Exists(_workspace))
                Directory.CreateDirectory(_workspace);

            return Path.Combine(_workspace, key);
        }

        /// <summary>        
        /// 添加缓存/编辑缓存       
        /// </summary>       
        /// <param name="key">缓存Key</param>        
        /// <param name="value">缓存Values</param>        
        /// <param name="expiry">过期时间</param>       
        public void Set<T>(string key, T value, TimeSpan? expiry = null)
        {
            // ExpiryTime is stored as an absolute UTC time: a 30-minute expiry set at 10:00 UTC
            // stores 10:30 UTC. Get and Exists compare it with DateTime.UtcNow, so time-zone
            // changes don't shift it.
            var wrappedValue = new DataWrapper<T>
            {
                Value = value,
                ExpiryTime = expiry.HasValue ? DateTime.UtcNow.Add(expiry.Value) : null
            };

            var path = GetFilePath(key);
            // Serialization happens before the write lock is taken, so only the file write holds
            // the lock. The whole file is overwritten, replacing any earlier value and expiry.
            var data = JsonConvert.SerializeObject(wrappedValue, _serializerSettings);

            _lock.EnterWriteLock();
            try
            {
                File.WriteAllText(path, data.ToBase64());

            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>        
        /// 查询指定Key的缓存，若无,则执行func方法,result将加入到缓存        
        /// </summary>        
        /// <param name="key">Key</param>        
        /// <param name="func">Key无存在缓存时,把改方法的类容加入缓存，仅执行一次</param>        
        /// <param name="expiry">缓存过期时效，仅1次有效（以后执行不会重置过期时间）</param>        
        public T GetOrCreate<T>(string key, Func<T> func, TimeSpan? expiry = null)
        {
            // Exists and Get read the file separately. If the entry expires between the two reads,
            // Get returns default(T) and func is not called. A stored entry whose value is null
            // still counts as present.
            if (Exists(key))
                return Get<T>(key);

            var d = func.Invoke();
            Set(key, d, expiry);
            return d;
        }

        /// <summary>
        /// 查询指定Key的缓存，如果存在,则操作operation，在保存，存在过期则重新设置
        /// </summary>
        public T GetOrCreate<T>(string key, Func<T> func, Action<T> operation, TimeSpan? expiry = null)
        {
            // Unlike the first overload, this one always saves, so the expiry restarts from now on
            // every call. Calling it daily with a one-day expiry keeps the entry alive, and a null
            // expiry makes it permanent. For reference types, operation can change d before it is
            // saved.
            var d = Exists(key) ? Get<T>(key) : func.Invoke();
            operation?.Invoke(d);
            Set(key, d, expiry);
            return d;
        }

        public T Get<T>(string key, T defaultValue = default)
        {
            // 判断路径中的文件是否存在
            var path = GetFilePath(key);
            // A missing file returns defaultValue without taking the lock.
            if (!File.Exists(path))
                return defaultValue;

            string dataString;
            _lock.EnterReadLock();
            try
            {
                dataString = File.ReadAllText(path).FromBase64();
            }
            catch
            {
                // A read or decode failure returns defaultValue, and the finally block still
                // releases the read lock.
                return defaultValue;
            }
            finally
            {
                _lock.ExitReadLock();
            }

            try
            {
                // Runs after the lock is released. If the stored value cannot convert to T,
                // deserialization throws and the catch returns defaultValue.
                var data = JsonConvert.DeserializeObject<DataWrapper<T>>(dataString, _serializerSettings);

                if (data == null)
                    return defaultValue;

                // An expired entry is reported as absent, but its file is left in place; only
                // Exists deletes it.
                if (data.ExpiryTime.HasValue && data.ExpiryTime.Value < DateTime.UtcNow)
                    return defaultValue;

                return data.Value;
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>        
        /// 删除缓Key缓存项,当缓存Key不存在时，返回False,当缓存Key存在时，返回True，成功删除缓存项        
        /// </summary>        
        /// <param name="key">Key</param>       
        public bool Delete(string key)
        {
            // 先判断路径中的文件是否存在，再检查
            var path = GetFilePath(key);
            // This check runs outside the lock. If another call removes the file first,
            // File.Delete does not throw for a missing file, so the method still returns true.
            if (!File.Exists(path))
                return false;


            _lock.EnterWriteLock();
            try
            {
                File.Delete(path);
                return true;
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>        
        /// 判定是否存在。        
        /// </summary>        
        /// <param name="key">Key</param>        
        public bool Exists(string key)
        {
            // 先判断路径中的文件是否存在，再检查
            var path = GetFilePath(key);
            if (!File.Exists(path))
                return false;

            try
            {
                string dataString;
                // Read under the read lock, as Get does, so a Set in progress is not seen half
                // written.
                _lock.EnterReadLock();
                try
                {
                    dataString = File.ReadAllText(path).FromBase64();
                }
                finally
                {
                    _lock.ExitReadLock();
                }
                // Deserializing as DataWrapper<object> accepts any stored value type, because only
                // ExpiryTime is checked here.
                var data = JsonConvert.DeserializeObject<DataWrapper<object>>(dataString, _serializerSettings);

                if (data?.ExpiryTime.HasValue == true && data.ExpiryTime.Value < DateTime.UtcNow)
                {
                    // The read lock is released by now, so Delete can take the write lock
                    // without recursion.
                    Delete(key);
                    return false;
                }

                return true;
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch
            {
            }

            // Any read, decode, parse or delete failure ends here. A corrupt file therefore
            // reports false but is not removed.
            return false;
        }
    }
}
