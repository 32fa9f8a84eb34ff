// Stand-ins for Firebase Analytics (remembers and shows whether collection is on, sends
// nothing) and Acr.UserDialogs (a loading overlay shown on the console screen until disposed).
using AndroidStandIn;

namespace Firebase.Analytics
{
    public class FirebaseAnalytics : Java.Lang.Object
    {
        static FirebaseAnalytics instance;
        /// <summary>
        /// The context is ignored.
        /// </summary>
        public static FirebaseAnalytics GetInstance(Android.Content.Context context) => instance ??= new FirebaseAnalytics();

        public void SetAnalyticsCollectionEnabled(bool enabled)
        {
            Phone.AnalyticsEnabled = enabled;
            Phone.Notify();
        }
    }
}

namespace Acr.UserDialogs
{
    public interface IProgressDialog : IDisposable { }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null);
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; private set; }

        /// <summary>
        /// The activity is ignored.
        /// </summary>
        public static void Init(Android.App.Activity activity) => Instance = new UserDialogs();

        public IProgressDialog Loading(string title = null)
        {
            lock (Phone.Sync)
                Phone.Loading.Add(title ?? "");
            Phone.Notify();
            return new Overlay(title ?? "");
        }

        class Overlay : IProgressDialog
        {
            readonly string title;
            bool shown = true;
            public Overlay(string title) { this.title = title; }
            public void Dispose()
            {
                if (!shown)
                    return;
                shown = false;
                lock (Phone.Sync)
                    Phone.Loading.Remove(title);
                Phone.Notify();
            }
        }
    }
}
