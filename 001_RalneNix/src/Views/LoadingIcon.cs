/*
 * Draws a three-dot loading indicator. A horizontal, centered StackLayout holds three black
 * frames, each 18 units with corner radius 9. One looping Animation scales every dot from a shared
 * progress value, offset by a delay for each dot. The constructor builds the view, the dots and
 * the animation in that order, then starts playing. Pause aborts the animation by name, and Play
 * commits it again.
 */
using Xamarin.Forms;

namespace RalneNix.Views
{
    internal class LoadingIcon : StackLayout
    {
        private Animation animation;
        private const string AnimationName = "LoadingDotAnimation";
        private Frame[] dotIcons = new Frame[3];

        public LoadingIcon()
        {
            SetupView();
            SetupDots();
            SetupAnimation();
            Play();
        }

        public void Play()
        {
            // Runs at a 16 ms frame rate over a 1400 ms cycle with linear progress. The repeat
            // callback always returns true, so the animation loops until Pause aborts it.
            animation.Commit(this, AnimationName, 16, 1400, Easing.Linear, null, () => true);
        }

        public void Pause()
        {
            this.AbortAnimation(AnimationName);
        }

        private void SetupView()
        {
            Padding = new Thickness(0, 40, 0, 0);
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.Center;
            IsVisible = true;
        }

        private void SetupDots()
        {
            for (int i = 0; i < dotIcons.Length; i++)
            {
                dotIcons[i] = new Frame
                {
                    CornerRadius = 9,
                    HeightRequest = 18,
                    WidthRequest = 18,
                    BackgroundColor = Color.Black,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HasShadow = false
                };

                Children.Add(dotIcons[i]);
            }
        }

        private void SetupAnimation()
        {
            animation = new Animation(AnimationFrameUpdate, 0, 1);
        }

        private void AnimationFrameUpdate(double percentComplete)
        {
            DotAnimationUpdate(dotIcons[0], percentComplete, 0);
            DotAnimationUpdate(dotIcons[1], percentComplete, 0.11);
            DotAnimationUpdate(dotIcons[2], percentComplete, 0.23);
        }

        private void DotAnimationUpdate(Frame dotIcon, double percentComplete, double delay)
        {
            // Subtracts the delay, then adds one to any value below 1. Example: progress 0.05 with
            // delay 0.11 gives -0.06, which becomes 0.94 before easing.
            percentComplete -= delay;

            if (percentComplete < 1)
                percentComplete++;

            percentComplete = Easing.SinInOut.Ease(percentComplete);

            // Below 0.4 the eased value grows the dot linearly to full size, up to 0.8 it shrinks
            // it back, and from 0.8 on the dot stays at scale 0. Eased values of 0.2 and 0.6 both
            // give scale 0.5.
            if (percentComplete < 0.4)
            {
                dotIcon.Scale = percentComplete / 0.4;
                return;
            }

            if (percentComplete < 0.8)
            {
                dotIcon.Scale = 1 - (percentComplete - 0.4) / 0.4;
                return;
            }

            dotIcon.Scale = 0;
        }
    }
}
