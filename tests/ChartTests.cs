/*
 * Exercises the chart controls with xUnit facts. One fact builds a panel with two series, a gap,
 * two sliders and a band, then renders it into a bitmap and checks pixel colours at chart
 * coordinates. It then moves the real mouse to check the tooltip, the slider icons and the hover
 * highlight. A second fact checks that ChartData keeps its points ordered and applies a custom
 * transform. A third round-trips CSV through the data grid view under cultures with comma
 * decimals. Pump and Near are shared helpers: Pump lets queued window messages run, and Near
 * tolerates antialiased edges in colour checks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DrareNo.SETLINE2.Chart;
using TRANSLATIONS;
using Xunit;

namespace Tests
{
    public class ChartTests
    {
        /// <summary>
        /// Runs the message loop ten times with 20 ms pauses, about 200 ms in all, so queued
        /// layout, paint and mouse messages are handled before the test reads pixels or control
        /// state.
        /// </summary>
        static void Pump()
        {
            for (int i = 0; i < 10; i++) { Application.DoEvents(); Thread.Sleep(20); }
        }

        /// <summary>
        /// Sums the absolute RGB differences, ignores alpha and accepts under 60. For example, blue
        /// (0,0,255) against (20,20,230) gives 20+20+25=65 and fails, while against (10,10,240) it
        /// gives 35 and passes.
        /// </summary>
        static bool Near(Color a, Color b) => Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B) < 60;

        [Fact]
        public void ChartPanelDrawsSeriesGapBandAndSlidersWithIconsRidingThem()
        {
            var panel = new ChartPanel { Dock = DockStyle.Fill };
            ChartControl cc = panel.ChartView.ChartControl;
            // With crosshairs off, no guide line can cover the pixels sampled below.
            cc.EnableXCrosshair = cc.EnableYCrosshair = false;
            var a = new ChartData(new decimal[] { 0, 1, 2, 4, 5, 6 }, new decimal[] { 1, 1, 1, 1, 1, 1 });
            // The blank at X=3 splits series a between X=2 and X=4; the white expected at (3,1)
            // shows that no segment is drawn across it.
            a.AddBlank(3, 1);
            // Series a keeps its default pen, which the check at X=1.5 expects to be blue. Series
            // b gets a red pen, so the two lines can be told apart.
            var b = new ChartData(new decimal[] { 0, 2, 6 }, new decimal[] { 6, 4, 0 }) { Pen = new Pen(Color.Red, 2) };
            cc.Add(a);
            cc.Add(b);
            var s1 = new ChartSlider(true) { Position = 2, LineVisible = true };
            var s2 = new ChartSlider(true) { Position = 4, LineVisible = true };
            cc.Add(s1);
            cc.Add(s2);
            // The band fills between the slider positions 2 and 4 on the Y axis, so (5,3) lies
            // inside it and (5,5) above it.
            cc.Add(new ChartBand(s1, s2) { Brush = new SolidBrush(Color.Lime) });
            // Placing the form at the screen origin keeps it on screen, so the later cursor moves
            // land on the chart.
            using (var form = new Form { Size = new Size(700, 500), StartPosition = FormStartPosition.Manual, Location = Point.Empty })
            {
                form.Controls.Add(panel);
                form.Show();
                Pump();
                var bmp = new Bitmap(cc.Width, cc.Height);
                // Drawing into an offscreen bitmap cleared to white means the sampled pixels come
                // only from cc.Draw, not from whatever the screen shows.
                using (Graphics g = Graphics.FromImage(bmp)) { g.Clear(Color.White); cc.Draw(g); }
                // Both axes convert to pixels relative to the chart control, which matches the
                // bitmap because the bitmap has the control's size.
                Color At(decimal x, decimal y) => bmp.GetPixel(cc.XAxis.ChartToScreen(x), cc.YAxis1.ChartToScreen(y));
                Assert.True(Near(Color.Lime, At(5, 3)), "band between the sliders");
                Assert.True(Near(Color.White, At(5, 5)), "nothing above the band");
                Assert.True(Near(Color.Blue, At(1.5m, 1)), "first series");
                Assert.True(Near(Color.White, At(3, 1)), "no line across the gap");
                // (1,5) lies on b's first segment from (0,6) to (2,4): at X=1, Y interpolates to
                // 5.
                Assert.True(Near(Color.Red, At(1, 5)), "second series");

                // One icon per added slider rides it at the right edge of the plot.
                List<ChartViewIcon> icons = panel.ChartView.Controls.OfType<ChartViewIcon>().ToList();
                Assert.Equal(2, icons.Count);
                Assert.NotNull(icons[0].Icon);
                s1.Position = 3;
                // After s1 moves to 3, the icon's vertical centre must equal the chart's top plus
                // the screen Y of 3. The icon lives in ChartView coordinates, so the chart's
                // offset is added.
                Assert.Equal(cc.Top + cc.YAxis1.ChartToScreen(3), icons[0].Top + icons[0].Height / 2);
                Assert.Equal(cc.Right, icons[0].Left);

                // The tooltip of a hovered point stays while new data leaves the view unchanged.
                Cursor.Position = cc.PointToScreen(new Point(cc.XAxis.ChartToScreen(1), cc.YAxis1.ChartToScreen(1)));
                Pump();
                ChartTooltip tip = cc.Controls.OfType<ChartTooltip>().Single();
                Assert.True(tip.Visible);
                // X=5.5 lies inside the existing range 0 to 6, so adding it must not hide the open
                // tooltip.
                a.AddPoint(5.5m, 1);
                Pump();
                Assert.True(tip.Visible);

                // Hovering the second series, then where its line crosses a point of the first:
                // the highlighted series keeps no point of the other one.
                Cursor.Position = cc.PointToScreen(new Point(cc.XAxis.ChartToScreen(2), cc.YAxis1.ChartToScreen(4)));
                Pump();
                // (5,1) is a point of a and also lies on b's segment from (2,4) to (6,0), since Y
                // there is 4-3=1. The highlight must stay on b with no point taken from a.
                Cursor.Position = cc.PointToScreen(new Point(cc.XAxis.ChartToScreen(5), cc.YAxis1.ChartToScreen(1)));
                Pump();
                Assert.Equal((1, null), (ScriptTests.Field<int>(cc, "highlightedChart"), ScriptTests.Field<ChartPoint>(cc, "highlightedPoint")));
                // The hovered series removed, the chart still draws.
                cc.Remove(b);
                using (Graphics g = Graphics.FromImage(bmp)) { cc.Draw(g); }
            }
        }

        /// <summary>
        /// Crop(src, 0, 10) clips Y to 0..10, as the expected output shows: the peak (1,20) is
        /// replaced by the two points where the segments cross Y=10, at X=0.5 and 1.5. Offset then
        /// adds 100 to every X.
        /// </summary>
        class CropThenShift : ChartTransform
        {
            public override List<ChartPoint> Transform(List<ChartPoint> src) => Offset(Crop(src, 0, 10), 100, 0);
        }

        [Fact]
        public void ChartDataKeepsPointsSortedWithGapsAndTransforms()
        {
            var cd = new ChartData();
            cd.AddPoint(3, 30);
            cd.AddPoint(1, 10);
            cd.AddBlank(2, 0);
            cd.AddPoint(2, 20);
            // Points come back sorted by X whatever the insertion order. Here the blank at X=2,
            // added first, stays ahead of the real point at X=2.
            Assert.Equal(new decimal[] { 1, 2, 2, 3 }, cd.Points.Select(p => p.X));
            Assert.True(cd.Points[1].IsBlank);
            // The blank's Y of 0 is not counted, so the minimum is 10, not 0.
            Assert.Equal(10, cd.TransformedYMin);
            cd.SortColumn = ChartData.SortingColumn.Y;
            // Sorting by Y includes the blank, which comes first with Y 0.
            Assert.Equal(new decimal[] { 0, 10, 20, 30 }, cd.Points.Select(p => p.Y));

            var peak = new ChartData(new decimal[] { 0, 1, 2 }, new decimal[] { 0, 20, 0 });
            peak.Transform = new CropThenShift();
            Assert.Equal(new[] { new ChartPoint(100, 0), new ChartPoint(100.5m, 10), new ChartPoint(101.5m, 10), new ChartPoint(102, 0) }, peak.Transformed);
            // The original extremes come from the untouched points: Y max 20. The transformed
            // extremes come from the cropped and shifted list: Y max 10, X min 100.
            Assert.Equal(20, peak.OriginalYMax);
            Assert.Equal(10, peak.TransformedYMax);
            Assert.Equal(100, peak.TransformedXMin);
        }

        [Fact]
        public void ChartDataGridViewExportsImportsCsvAndRefusesADuplicateX()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // fr-FR writes decimals with a comma, yet the expected CSV keeps dots, so the export
            // must not follow the current culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                using (var form = new Form())
                {
                    var source = new ChartDataGridView { Chart = new ChartData(new decimal[] { 1, 2, 3.25m }, new decimal[] { 2.5m, -3, 0 }) };
                    var target = new ChartDataGridView();
                    form.Controls.Add(source);
                    form.Controls.Add(target);
                    form.Show();
                    var output = new MemoryStream();
                    source.ExportTo(output);
                    byte[] csv = output.ToArray();
                    // Every row, header included, ends with a separator. The split trims carriage
                    // returns and the UTF-8 byte order mark read at the start of the first line.
                    Assert.Equal(new[] { "Column1; Column2;", "1; 2.5;", "2; -3;", "3.25; 0;" },
                        Encoding.UTF8.GetString(csv).Trim().Split('\n').Select(l => l.Trim('\r', '\uFEFF')));
                    target.ImportFrom(new MemoryStream(csv));
                    Assert.Equal(source.Chart.Points, target.Chart.Points);

                    // A second row with X=1 makes the import throw with the translated message.
                    // The row read before it stays, so only (1,2) remains.
                    var e = Assert.Throws<FormatException>(() => target.ImportFrom(new MemoryStream(Encoding.UTF8.GetBytes("1; 2;\n1; 3;\n"))));
                    Assert.Equal(Trad.GetString("MATH_X_ALREADY_DEFINED"), e.Message);
                    Assert.Equal(new[] { new ChartPoint(1, 2) }, target.Chart.Points);

                    // Unsorted rows keep their own Y; an emptied cell reads as 0.
                    target.ImportFrom(new MemoryStream(Encoding.UTF8.GetBytes("3; 30;\n1; 10;\n2; 20;\n")));
                    Assert.Equal(new[] { new ChartPoint(1, 10), new ChartPoint(2, 20), new ChartPoint(3, 30) }, target.Chart.Points);
                    // Clearing the Y cell of the second row, X=2, sets that point's Y to 0.
                    target.DataGridView[1, 1].Value = null;
                    Assert.Equal(new[] { new ChartPoint(1, 10), new ChartPoint(2, 0), new ChartPoint(3, 30) }, target.Chart.Points);
                    // A point edited onto another one's coordinates moves itself, not the other.
                    target.DataGridView[1, 2].Value = 10m;
                    target.DataGridView[0, 2].Value = 1m;
                    Assert.Equal(new decimal[] { 1, 1, 2 }, target.Chart.Points.Select(p => p.X));
                }
                // A dot typed where it separates thousands is still the decimal point.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // In de-DE the dot separates thousands, so a plain culture parse would read "1.5"
                // as 15. Parse must return 1.5 here, while "2,5" still reads as 2.5 through the
                // culture's comma.
                Assert.Equal((1.5m, 2.5m), (ChartDataGridView.Parse("1.5"), ChartDataGridView.Parse("2,5")));
            }
            finally
            {
                // Restoring the saved culture keeps the later tests from running under de-DE.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
