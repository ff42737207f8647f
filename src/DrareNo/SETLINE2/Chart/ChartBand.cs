/*
 * Pairs two sliders with the way the region they bound is filled, and reports every change through
 * one event. Both sliders' position events and every setter lead to BandStyleChanged, so a
 * listener can repaint whether a slider moved or the fill method, brush or visibility changed.
 */
using System;
using System.Drawing;

namespace DrareNo.SETLINE2.Chart {
    /// <summary>
    /// An area of the plot bounded by two sliders of the same direction, filled by ChartControl
    /// with Brush as FillMethod says. It follows its sliders: moving one raises BandStyleChanged.
    /// </summary>
    public class ChartBand {

        public enum FillMethods {
            BETWEEN_SLIDERS,
            ABOVE_AND_BELOW_SLIDERS,
            ABOVE_TOP_SLIDER,
            ABOVE_SLIDER1,
            ABOVE_SLIDER2,
            BELOW_BOTTOM_SLIDER,
            BELOW_SLIDER1,
            BELOW_SLIDER2
        }

        /// <summary>
        /// Every band starts with this one static brush instance, and keeps it until Brush is set.
        /// </summary>
        private static readonly Brush DEFAULT_BRUSH = new SolidBrush(Color.FromArgb(64, Color.LightBlue));

        public event EventHandler BandStyleChanged;

        private readonly ChartSlider slider1;
        private readonly ChartSlider slider2;
        private FillMethods fillMethod = FillMethods.BETWEEN_SLIDERS;
        private Brush brush = DEFAULT_BRUSH;
        private bool visible = true;

        /// <summary>
        /// The band subscribes to both sliders and never unsubscribes, so the sliders keep it
        /// reachable for as long as they live.
        /// </summary>
        public ChartBand(ChartSlider slider1, ChartSlider slider2) {
            this.slider1 = slider1;
            this.slider2 = slider2;
            slider1.SliderPositionChanged += slider_SliderPositionChanged;
            slider2.SliderPositionChanged += slider_SliderPositionChanged;
        }

        void slider_SliderPositionChanged(object sender, EventArgs e) {
            OnBandStyleChanged();
        }

        private void OnBandStyleChanged() {
            if (BandStyleChanged != null) { BandStyleChanged(this, EventArgs.Empty); }
        }

        public ChartSlider Slider1 {
            get { return slider1; }
        }

        public ChartSlider Slider2 {
            get { return slider2; }
        }

        /// <summary>
        /// Direction is read from slider1 alone, so both sliders are expected to share it.
        /// </summary>
        public bool IsHorizontal {
            get { return slider1.IsHorizontal; }
        }

        public bool IsVertical {
            get { return slider1.IsVertical; }
        }

        public FillMethods FillMethod {
            get { return fillMethod; }
            // Each setter raises the event even when the new value equals the old one.
            set {
                fillMethod = value;
                OnBandStyleChanged();
            }
        }

        public Brush Brush {
            get { return brush; }
            set {
                brush = value;
                OnBandStyleChanged();
            }
        }

        public bool Visible {
            get { return visible; }
            set {
                visible = value;
                OnBandStyleChanged();
            }
        }
    }
}
