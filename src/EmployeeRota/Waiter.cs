namespace EmployeeRota
{
    // The session timeout: m_nTimeOut seconds after the last start() the user is logged out, as
    // main's Back does, by going back to the root page of the Home tab.
    public static class Waiter
    {
        private static IDispatcherTimer m_Timer;

        public static void start()
        {
            m_Timer?.Stop();
            m_Timer = Application.Current.Dispatcher.CreateTimer();
            m_Timer.Interval = TimeSpan.FromSeconds(App.mp.m_nTimeOut);
            m_Timer.IsRepeating = false;
            m_Timer.Tick += (sender, e) => App.homePage.Navigation.PopToRootAsync();
            m_Timer.Start();
        }
    }
}
