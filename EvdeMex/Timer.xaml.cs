/*
 * Page that shows a running seconds count from a one-second Device.StartTimer callback, and writes
 * a fixed greeting into txtMessage on cmdUpdate clicks.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdeMex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Timer : ContentPage
    {
        public Timer()
        {
            InitializeComponent();

            // Runs after InitializeComponent, because the callback writes to the timer label that
            // it creates.
            updateTimer();
        }

        void updateTimer()
        {

            // The lambda captures SecondsElapsed, so it persists between ticks; the label shows 0
            // through 59, then holds 59.
            int SecondsElapsed = 0;
            int MaxSeconds = 60;

            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {

                if (SecondsElapsed < MaxSeconds)
                {

                    timer.Text = SecondsElapsed.ToString();

                    SecondsElapsed += 1;
                    return true;


                }

                // Returning false tells Device.StartTimer not to call again, so the timer stops on
                // the tick after 59 is shown.
                return false;

            });
        }

        void cmdUpdate_Clicked(object sender, EventArgs e)
        {

            txtMessage.Text = "Hello World";

        }
    }
}
