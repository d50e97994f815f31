using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace RalneNix.Effects
{

    /// <summary>
    /// Wraps a single Content view; pinch scales it from the top-left corner, pan moves it, and the
    /// two gestures keep separate stored offsets.
    /// </summary>
    public class ZoomAndPanContainer : ContentView
    {
        double currentScale = 1;
        double startScale = 1;
        double panX, panY;
        double xOffset, yOffset;
        /// <summary>
        /// Set by each pinch update so that the next pan update is skipped once, keeping a pinch
        /// from also dragging the content.
        /// </summary>
        bool isZooming;

        public ZoomAndPanContainer()
        {
            PinchGesture();
            PanGesture();
        }

        void PinchGesture()
        {
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinchGesture);
        }

        public void PanGesture()
        {
            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(panGesture);
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            isZooming = true;

            if (e.Status == GestureStatus.Started)
            {
                // Store the current scale factor applied to the wrapped user interface element,
                // and zero the components for the center point of the translate transform.
                startScale = Content.Scale;
                // Anchoring at zero makes the scale grow from the top-left corner, which the
                // translation maths below assumes.
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }
            if (e.Status == GestureStatus.Running)
            {
                // Calculate the scale factor to be applied.
                currentScale += (e.Scale - 1) * startScale;
                // Scale never drops below 1, so the content cannot shrink smaller than its
                // container.
                currentScale = Math.Max(1, currentScale);

                // The ScaleOrigin is in relative coordinates to the wrapped user interface element,
                // so get the X pixel coordinate.
                double renderedX = Content.X + xOffset;
                double deltaX = renderedX / Width;
                double deltaWidth = Width / (Content.Width * startScale);
                // For example, with a container 400 wide, content 400 wide, start scale 1 and no
                // offset, a ScaleOrigin.X of 0.5 gives originX 0.5.
                double originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                // The ScaleOrigin is in relative coordinates to the wrapped user interface element,
                // so get the Y pixel coordinate.
                double renderedY = Content.Y + yOffset;
                double deltaY = renderedY / Height;
                double deltaHeight = Height / (Content.Height * startScale);
                double originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

                // Calculate the transformed element pixel coordinates.
                double targetX = xOffset - (originX * Content.Width) * (currentScale - startScale);
                double targetY = yOffset - (originY * Content.Height) * (currentScale - startScale);

                // Apply translation based on the change in origin.
                Content.TranslationX = targetX.Clamp(-Content.Width * (currentScale - 1), 0);
                Content.TranslationY = targetY.Clamp(-Content.Height * (currentScale - 1), 0);

                // Apply scale factor
                Content.Scale = currentScale;
            }
            if (e.Status == GestureStatus.Completed)
            {
                // Store the translation delta's of the wrapped user interface element.
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }

        public void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // The flag is consumed here, so only the first pan update after a pinch update is
            // dropped.
            if (isZooming)
            {
                isZooming = false;
                return;
            }

            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // Translate by the total pan distance.
                    Content.TranslationX = panX + e.TotalX;
                    Content.TranslationY = panY + e.TotalY;
                    break;

                case GestureStatus.Completed:
                    // Store the translation applied during the pan
                    panX = Content.TranslationX;
                    panY = Content.TranslationY;
                    break;
            }
        }
    }
}
