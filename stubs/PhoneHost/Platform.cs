// The platform part of the phone stand-in: what Android does for a MAUI app and no more. One UI
// thread with a SynchronizationContext and an IDispatcher (with timers) on it, set through
// DispatcherProvider.SetCurrent, a file-backed IPreferences (the phone's saved settings) and an
// IDeviceInfo that says Android. MAUI's Preferences.SetDefault and DeviceInfo.SetCurrent are
// internal, so they are called by reflection.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;

namespace PhoneHost;

public sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    public static readonly UiThread Instance = new();

    readonly BlockingCollection<Action> m_Queue = new();
    readonly Thread m_Thread;
    int m_nBusy;
    DateTime m_LastWork = DateTime.UtcNow;

    UiThread()
    {
        m_Thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
        m_Thread.Start();
        DispatcherProvider.SetCurrent(this);
    }

    void Loop()
    {
        SetSynchronizationContext(this);
        foreach (Action action in m_Queue.GetConsumingEnumerable())
        {
            // An action that throws is written to standard error and the loop goes on, where on
            // Android an unhandled exception on the UI thread ends the app.
            try { action(); }
            catch (Exception e) { Console.Error.WriteLine("UI thread: " + e); }
            finally { Interlocked.Decrement(ref m_nBusy); m_LastWork = DateTime.UtcNow; }
        }
    }

    public override void Post(SendOrPostCallback d, object state) => Dispatch(() => d(state));

    public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

    public bool IsDispatchRequired => Thread.CurrentThread != m_Thread;

    public bool Dispatch(Action action)
    {
        Interlocked.Increment(ref m_nBusy);
        m_Queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    public IDispatcher GetForCurrentThread() => this;

    // Runs func on the UI thread and waits for its result.
    public T Invoke<T>(Func<T> func)
    {
        if (!IsDispatchRequired) return func();
        TaskCompletionSource<T> done = new();
        Dispatch(() =>
        {
            try { done.SetResult(func()); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task.GetAwaiter().GetResult();
    }

    public void Invoke(Action action) => Invoke(() => { action(); return true; });

    // Lets queued work run until the UI thread has been idle for quiet, or max has passed.
    public void Settle(TimeSpan quiet, TimeSpan max)
    {
        DateTime end = DateTime.UtcNow + max;
        while (DateTime.UtcNow < end)
        {
            if (m_nBusy == 0 && DateTime.UtcNow - m_LastWork >= quiet) return;
            Thread.Sleep(20);
        }
    }

    sealed class Timer : IDispatcherTimer
    {
        readonly UiThread m_Ui;
        System.Threading.Timer m_Timer;

        public Timer(UiThread ui) => m_Ui = ui;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => m_Timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            TimeSpan period = IsRepeating ? Interval : Timeout.InfiniteTimeSpan;
            m_Timer = new System.Threading.Timer(_ => m_Ui.Dispatch(Fire), null, Interval, period);
        }

        void Fire()
        {
            if (m_Timer == null) return;
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }

        public void Stop()
        {
            m_Timer?.Dispose();
            m_Timer = null;
        }
    }
}

// The phone's saved settings: one JSON file of strings in the settings folder.
public sealed class FilePreferences : IPreferences
{
    readonly string m_szFile;
    readonly Dictionary<string, string> m_Values;

    public FilePreferences(string szFolder)
    {
        Directory.CreateDirectory(szFolder);
        m_szFile = Path.Combine(szFolder, "preferences.json");
        m_Values = File.Exists(m_szFile)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(m_szFile))
            : new Dictionary<string, string>();
    }

    static string Key(string key, string sharedName) => sharedName == null ? key : sharedName + "/" + key;

    void Save() => File.WriteAllText(m_szFile, JsonSerializer.Serialize(m_Values));

    public bool ContainsKey(string key, string sharedName = null)
    {
        lock (m_Values) return m_Values.ContainsKey(Key(key, sharedName));
    }

    public void Remove(string key, string sharedName = null)
    {
        lock (m_Values) { m_Values.Remove(Key(key, sharedName)); Save(); }
    }

    public void Clear(string sharedName = null)
    {
        lock (m_Values)
        {
            foreach (string key in m_Values.Keys.Where(k => sharedName == null ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList())
                m_Values.Remove(key);
            Save();
        }
    }

    public void Set<T>(string key, T value, string sharedName = null)
    {
        lock (m_Values)
        {
            if (value == null) m_Values.Remove(Key(key, sharedName));
            else m_Values[Key(key, sharedName)] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            Save();
        }
    }

    public T Get<T>(string key, T defaultValue, string sharedName = null)
    {
        lock (m_Values)
        {
            if (!m_Values.TryGetValue(Key(key, sharedName), out string value)) return defaultValue;
            return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

/// <summary>
/// Every property is a fixed value, so the app always sees an Android 14 virtual phone, where the
/// real DeviceInfo reports the device it runs on.
/// </summary>
public sealed class AndroidDevice : IDeviceInfo
{
    public string Model => "PhoneHost";
    public string Manufacturer => "PhoneHost";
    public string Name => "PhoneHost";
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;

    // Hands this device and the saved settings in settingsFolder to MAUI's Essentials.
    public static void Install(string settingsFolder)
    {
        const BindingFlags Static = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        typeof(DeviceInfo).GetMethod("SetCurrent", Static).Invoke(null, new object[] { new AndroidDevice() });
        typeof(Preferences).GetMethod("SetDefault", Static).Invoke(null, new object[] { new FilePreferences(settingsFolder) });
    }
}
