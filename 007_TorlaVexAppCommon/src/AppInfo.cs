/*
 * Collects facts about the running program in one shared object, reached through Current or a
 * separate instance, and fills most of them lazily from the entry assembly on first read.
 * Caller-set values such as AppName, PackageName and AppIconPath should be filled first through
 * Init, because the per-user folder paths are built from PackageName and then cached. Folder
 * getters create their directories as they are read. The install, update, first-run and new-user
 * answers are derived from those folders, from a marker file in the user folder, and from a
 * key-value store returned by Utils.GetDataHelper.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using TorlaVex.AppCommon.Helpers;

namespace TorlaVex.AppCommon
{
    /// <summary>
    /// 应用程序信息
    /// </summary>
    public class AppInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// 单例
        /// </summary>
        public static AppInfo Current => _instance.Value;

        /// <summary>
        /// 构造函数
        /// </summary>
        public AppInfo()
        {
        }

        /// <summary>
        /// 单例实现
        /// </summary>
        private static readonly Lazy<AppInfo> _instance = new Lazy<AppInfo>(() => new AppInfo(), true);

        #region 属性变化
        /// <summary>
        /// 属性变化时触发
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument; only AppName and AppIconPath raise the event.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region 一般操作
        /// <summary>
        /// Runs the caller's setup against this instance and reports success: a null action counts
        /// as success, and any exception it throws is swallowed and turned into false, leaving
        /// whatever it had already assigned in place.
        /// </summary>
        public bool Init(Action<AppInfo> initAction)
        {
            try
            {
                initAction?.Invoke(this);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region 应用程序信息
        /// <summary>
        /// 应用程序名称
        /// </summary>
        public string AppName
        {
            // Null, empty or whitespace-only values (for example "  ") fall back to ProductName,
            // so the name is never blank while the assembly has a product attribute.
            get => string.IsNullOrWhiteSpace(_appName) ? ProductName : _appName;
            set
            {
                _appName = value;
                OnPropertyChanged();
            }
        }
        private string _appName;

        /// <summary>
        /// 应用程序图标
        /// </summary>
        public string AppIconPath
        {
            get => _appIconPath;
            set
            {
                _appIconPath = value;
                OnPropertyChanged();
            }
        }
        private string _appIconPath;

        /// <summary>
        /// Must be set before any user folder is read, because Path.Combine throws on a null part;
        /// later changes do not move cached paths until ClearPathInfo runs.
        /// </summary>
        public string PackageName { get; set; }

        public string PackageNameLower { get; set; }

        public bool QI_Initialization { get; set; }

        /// <summary>
        /// 产品名称 eg:云助手
        /// </summary>
        public string ProductName
        {
            // Read once from the entry assembly and cached; this needs an entry assembly carrying
            // AssemblyProductAttribute, otherwise the getter throws.
            get
            {
                if (_productName == null)
                {
                    _productName = Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyProductAttribute>().Product;
                }

                return _productName;
            }
        }
        private string _productName;

        /// <summary>
        /// 发布者 eg:TorlaVex Group
        /// </summary>
        public string Publisher
        {
            // Same one-time caching as ProductName, but from AssemblyCompanyAttribute.
            get
            {
                if (_publisher == null)
                {
                    _publisher = Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyCompanyAttribute>().Company;
                }

                return _publisher;
            }
        }
        private string _publisher;

        /// <summary>
        /// 应用程序版本号 eg:1.0.0.1
        /// </summary>
        public Version Version
        {
            get
            {
                if (_version == null)
                {
                    _version = Assembly.GetEntryAssembly().GetName().Version;
                }

                return _version;
            }
        }
        private Version _version;

        /// <summary>
        /// 当前程序集名称 eg:"Xut"
        /// </summary>
        public string ExeAssemblyName
        {
            get
            {
                if (_exeAssemblyName == null)
                {
                    _exeAssemblyName = Assembly.GetEntryAssembly().GetName().Name;
                }

                return _exeAssemblyName;
            }
        }
        private string _exeAssemblyName;

        /// <summary>
        /// 当前EXE路径 eg:"C:\Program Files\TorlaVex Group\TorlaVex Xut\Xut.exe"
        /// </summary>
        public string ExePath
        {
            get
            {
                if (_exePath == null)
                {
                    // The path is fixed for the process, so it is cached and not reset by
                    // ClearPathInfo.
                    _exePath = Assembly.GetEntryAssembly().Location;
                }

                return _exePath;
            }
        }
        private string _exePath;

        /// <summary>
        /// 当前EXE名 eg:"Xut.exe"
        /// </summary>
        public string ExeName
        {
            get
            {
                if (_exeName == null)
                {
                    _exeName = Path.GetFileName(Assembly.GetEntryAssembly().Location);
                }

                return _exeName;
            }
        }
        private string _exeName;

        /// <summary>
        /// 当前EXE名（不尾椎） eg:"Xut"
        /// </summary>
        public string ExeNameWithoutExtension
        {
            get
            {
                if (_exeNameWithoutExtension == null)
                {
                    _exeNameWithoutExtension = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
                }

                return _exeNameWithoutExtension;
            }
        }
        private string _exeNameWithoutExtension;

        /// <summary>
        /// 当前EXE路径所在的文件夹路径 eg:"C:\Program Files\TorlaVex Group\TorlaVex Xut"
        /// 但注意此目录不一定可写，因为它可能被安装到 Program Files 下
        /// </summary>
        public string ExeDirectory
        {
            get
            {
                if (_exeDirectory == null)
                {
                    _exeDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                }

                return _exeDirectory;
            }
        }
        private string _exeDirectory;

        public string UserDirectory
        {
            get
            {
                // Roaming application data plus PackageName, e.g. AppData\Roaming\[PackageName];
                // the folder is created on the first read, and every other user folder hangs off
                // this one.
                if (_userDirectory == null)
                {
                    _userDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PackageName);
                    Directory.CreateDirectory(_userDirectory);
                }
                return _userDirectory;
            }
        }
        private string _userDirectory;

        /// <summary>
        /// 当前用户可写的配置文件目录路径 eg:"C:\Users\[用户]\AppData\Roaming\[PackageName]\Configs"
        /// </summary>
        public string UserConfigDirectory
        {
            get
            {
                if (_userConfigDirectory == null)
                {
                    // Built from UserDirectory, so reading it may also create the parent folder;
                    // the creation here is what the install date below relies on.
                    _userConfigDirectory = Path.Combine(UserDirectory, "Configs");
                    Directory.CreateDirectory(_userConfigDirectory);
                }
                return _userConfigDirectory;
            }
        }
        private string _userConfigDirectory;

        /// <summary>
        /// 和EXE程序集捆绑的配置文件夹路径，注意此文件夹可能不可写 eg:"[*安装目录*]\Configs"
        /// </summary>
        public string AppConfigDirectory
        {
            get
            {
                if (_appConfigDirectory == null)
                {
                    // Creating a folder beside the executable can throw when the install location
                    // is read-only, and the exception reaches the caller.
                    _appConfigDirectory = Path.Combine(ExeDirectory, "Configs");
                    Directory.CreateDirectory(_appConfigDirectory);
                }

                return _appConfigDirectory;
            }
        }
        private string _appConfigDirectory;
        
        public string _userDataDirectory;

        public string UserDataDirectory
        {
            get
            {
                if (_userDataDirectory == null)
                {
                    // Same pattern as UserConfigDirectory, producing [UserDirectory]\Data.
                    _userDataDirectory = Path.Combine(UserDirectory, "Data");
                    Directory.CreateDirectory(_userDataDirectory);
                }
                return _userDataDirectory;
            }
        }

        private string _appDataDirectory;

        public string AppDataDirectory
        {
            get
            {
                if (_appDataDirectory == null)
                {
                    // Same pattern as AppConfigDirectory, producing [ExeDirectory]\Data.
                    _appDataDirectory = Path.Combine(ExeDirectory, "Data");
                    Directory.CreateDirectory(_appDataDirectory);
                }
                return _appDataDirectory;
            }
        }

        /// <summary>
        /// 清除至EXE安装位置有关的路径缓存(包括Exe文件名称缓存)
        /// </summary>
        public void ClearPathInfo()
        {
            // Resets the cached names and folders so the next read rebuilds them, for example
            // after PackageName changes; ExePath, Version and the assembly attribute values stay
            // cached.
            _exeAssemblyName = null;
            _exeName = null;
            _exeNameWithoutExtension = null;
            _exeDirectory = null;

            _userDirectory = null;
            _userConfigDirectory = null;
            _appConfigDirectory = null;
            _userDataDirectory = null;
            _appDataDirectory = null;
        }

        /// <summary>
        /// 安装日期(程序配置文件目录的创建日期)
        /// </summary>
        public DateTime AppInstallDateTime
        {
            get
            {
                // Reading UserConfigDirectory creates it, so the check passes unless creation
                // fails; on a fresh profile the first read therefore yields the current moment.
                try
                {
                    // 判断优先级 1.配置目录时间  2.安装目录时间  3.当前时间
                    if (Directory.Exists(UserConfigDirectory))
                        return Directory.GetCreationTime(UserConfigDirectory);
                }
                catch { }

                // Reached only when the user folder could not be read or created; the install
                // folder's creation time is the next choice.
                try
                {
                    if (Directory.Exists(ExeDirectory))
                        return Directory.GetCreationTime(ExeDirectory);
                }
                catch { }

                return DateTime.Now;
            }
        }

        /// <summary>
        /// 应用程序更新日期
        /// </summary>
        public DateTime AppUpdateDateTime
        {
            get
            {
                try
                {
                    // 有效首次执行日期
                    var key = string.Format("APP_{0}", Current.Version);
                    var helper = Utils.GetDataHelper();
                    var updateTime = DateTime.Now;
                    // An existing entry wins, so the date stays fixed across later runs of the
                    // same version.
                    if (helper.Has(key))
                    {
                        updateTime = helper.GetOrDefault<DateTime>(key, updateTime);
                    }
                    else
                    {
                        // 安装文件的时间若没有用此时刻
                        if (File.Exists(ExePath))
                            updateTime = File.GetLastAccessTime(ExePath);

                        // First sight of this version: the executable's last access time, or now
                        // if the file is missing, is stored so later reads return the same value.
                        helper.Set<DateTime>(key, updateTime);
                    }

                    return updateTime;
                }
                catch
                {
                    // Any failure in the store falls back to the install date instead of throwing.
                    return AppInstallDateTime;
                }
            }
        }

        /// <summary>
        /// 安装日期时间戳(毫秒)
        /// </summary>
        public long AppInstallTimestamp => new DateTimeOffset(AppInstallDateTime).ToUnixTimeMilliseconds();

        /// <summary>
        /// Both timestamps convert the local DateTime through its local offset, so the result is
        /// UTC milliseconds since 1970, e.g. local midnight at UTC+8 becomes 16:00 UTC of the day
        /// before.
        /// </summary>
        public long AppUpdateTimestamp => new DateTimeOffset(AppUpdateDateTime).ToUnixTimeMilliseconds();

        /// <summary>
        /// 是否第一次执行
        /// </summary>
        public bool IsFirstRun
        {
            get
            {
                // The answer is computed once per instance and cached, so every read in the launch
                // that created the marker still returns true.
                if (_isFirstRun == null)
                {
                    try
                    {
                        var markerPath = Path.Combine(UserDirectory, "ft.bin");
                        // The marker file's presence means an earlier launch already ran; its
                        // content is never read.
                        if (File.Exists(markerPath))
                        {
                            _isFirstRun = false;
                        }
                        else
                        {
                            _isFirstRun = true;
                            // Writing the marker makes the next launch report false; it also gives
                            // AppFirstRunDateTime its date.
                            File.WriteAllText(markerPath, "1");
                        }
                    }
                    catch
                    {
                        // If the folder or file cannot be reached, the launch counts as a first
                        // run, and since no marker gets written, later launches may report true
                        // again.
                        _isFirstRun = true;
                    }
                }
                return _isFirstRun.Value;
            }
        }
        private bool? _isFirstRun;

        public DateTime AppFirstRunDateTime
        {
            get
            {
                try
                {
                    // Uses the marker that IsFirstRun creates; read before that property, or when
                    // the file is unreachable, this returns the current moment.
                    var markerPath = Path.Combine(UserDirectory, "ft.bin");
                    if (File.Exists(markerPath))
                    {
                        return File.GetCreationTime(markerPath);
                    }
                }
                catch { }

                return DateTime.Now;
            }
        }

        /// <summary>
        /// 安装日期是否为今天
        /// 用于支持新用户引导
        /// </summary>
        public bool IsNewUser
        {
            // Only calendar dates are compared, so an install at 23:59 stops counting as new one
            // minute later; because the install date comes from the user config folder, a profile
            // first used today counts as new.
            get => AppInstallDateTime.Date == DateTime.Now.Date;
        }
        #endregion
    }
}
