using System;

namespace EvdeMex
{
    /// <summary>
    /// One entry of the flyout menu; FlyoutPage1 opens TargetType when it is tapped.
    /// </summary>
    public class FlyoutPage1FlyoutMenuItem
    {
        public FlyoutPage1FlyoutMenuItem()
        {
            TargetType = typeof(FlyoutPage1Detail);
        }

        public string Title { get; set; }

        public Type TargetType { get; set; }
    }
}
