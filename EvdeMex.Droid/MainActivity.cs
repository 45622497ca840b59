/*
 * Android entry activity: when created, it initialises Xamarin.Forms and Acr.UserDialogs for
 * itself, then loads a new App as the running Forms application.
 */
using Android.App;
using Android.OS;
using Acr.UserDialogs;

namespace EvdeMex.Droid
{
    [Activity(Label = "EvdeMex", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            UserDialogs.Init(this);
            LoadApplication(new App());
        }
    }
}
