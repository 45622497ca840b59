// Stand-in for Xamarin.Forms on Android: the activity that hosts the Forms application.
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected void LoadApplication(Application application)
        {
            Application.Current = application;
        }
    }
}
