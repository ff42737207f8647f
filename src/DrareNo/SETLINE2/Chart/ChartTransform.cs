/*
 * Prepares lists of ChartPoint for plotting: the base Transform returns a per-point copy, and the
 * static helpers sort by X, crop against a Y or X range, or shift every point. The crop methods
 * walk the source once in list order, looking only at each point's neighbours, so the list should
 * already be in drawing order; SortXAscending can put it in X order first. Every helper except
 * SortXAscending builds and returns a new list and leaves the source list as it was. YCrop and
 * XCrop put in-range ChartPoint instances into the result as they are, not copies.
 */
using System;
using System.Collections.Generic;

namespace DrareNo.SETLINE2.Chart
{
	/// <summary>
	/// A ChartTransform object is used to transform a list of ChartPoints before it is plotted. For example,
	/// an object of this class can be used to add additional ChartPoints to improve the appearance of a graph.
	/// </summary>
	public class ChartTransform
	{
		/// <summary>
		/// Null points sort before any non-null point. Other points compare by X alone, so two
		/// points with equal X compare as 0.
		/// </summary>
		private static int CompareChartPointsByX (ChartPoint p1, ChartPoint p2)
		{
			if (p1 == null) {
				if (p2 == null)
					return 0;
				else
					return -1;
			} else {
				if (p2 == null)
					return 1;
				else {
					if (p2.X == p1.X)
						return 0;
					else if (p2.X > p1.X)
						return -1;
					else
						return 1;
				}
			}
		}
		/// <summary>
		/// Subclasses override this. The base returns a copy, so a caller can change the result
		/// without touching src.
		/// </summary>
		public virtual List<ChartPoint> Transform (List<ChartPoint> src)
		{
			return Copy (src);
		}
		/// <summary>
		/// Sorts the points in the list in ascending order of their x coordinates.
		/// </summary>
		public static void SortXAscending (List<ChartPoint> src)
		{
			// List.Sort is not stable, so points that share an X may change their relative order.
			src.Sort (new Comparison<ChartPoint> (CompareChartPointsByX));
		}
		public static List<ChartPoint> Copy (List<ChartPoint> src)
		{
			List<ChartPoint> dest = new List<ChartPoint> ();
			foreach (ChartPoint p in src)
				dest.Add (new ChartPoint (p));
			return dest;
		}
		public static List<ChartPoint> CropLow (List<ChartPoint> src,
										decimal lowerLimit,
										decimal lowCropValue)
		{
			// With Decimal.MaxValue as the upper limit no Y can exceed it, so only the low branch
			// of YCrop ever runs.
			return YCrop (src, lowerLimit, lowCropValue, Decimal.MaxValue, Decimal.MaxValue);
		}
		/// <summary>
		/// Crops all the points having y values less than lowerLimit or higher than higherLimit.
		/// </summary>
		public static List<ChartPoint> Crop (List<ChartPoint> src,
										decimal lowerLimit,
										decimal higherLimit)
		{
			// Each crop value equals its limit, so the extra replacement points are skipped and
			// out-of-range stretches are cut off at the boundary crossings.
			return YCrop (src, lowerLimit, lowerLimit, higherLimit, higherLimit);
		}
		/// <summary>
		/// Crops all the points having y values less than lowerLimit or higher than higherLimit.
		/// The lowCropValue and highCropValue replace the lowerLimit and the higherLimit respectively.
		/// </summary>
		public static List<ChartPoint> YCrop (List<ChartPoint> src,
										decimal lowerLimit,
										decimal lowCropValue,
										decimal higherLimit,
										decimal highCropValue)
		{
			List<ChartPoint> dest = new List<ChartPoint> ();
			for (int i = 0; i < src.Count; i++) {
				ChartPoint p = src[i];
				// An out-of-range point is never added itself; points on the boundary take its
				// place. In a run of consecutive low points the inner ones add nothing, because
				// both of their neighbours are also low.
				if (p.Y < lowerLimit) {
					if (i > 0) {
						ChartPoint q = src[i - 1];
						// The comparison is strict. A previous point lying exactly on the limit is
						// in range and already in the output, so no crossing is added for it.
						if (q.Y > lowerLimit) {
							ChartPoint m = ChartPoint.HIntersect (q, p, lowerLimit);
							dest.Add (m);
							// When the crop value differs from the limit, a second point at the
							// crossing's X moves the line to the crop value, drawing a vertical
							// step.
							if (lowerLimit != lowCropValue)
								dest.Add (new ChartPoint (m.X, lowCropValue));
						}
					} else {
						// A first point has no segment to intersect, so it is pinned to the crop
						// value at its own X.
						ChartPoint m = new ChartPoint (p.X, lowCropValue);
						dest.Add (m);
					}
					if (i < src.Count - 1) {
						ChartPoint q = src[i + 1];
						if (q.Y > lowerLimit) {
							ChartPoint m = ChartPoint.HIntersect (p, q, lowerLimit);
							// The order is reversed on the way back up. For example, with
							// lowerLimit 0 and lowCropValue -1, one low point between two in-range
							// points yields: crossing A, (A.X, -1), (B.X, -1), crossing B.
							if (lowerLimit != lowCropValue)
								dest.Add (new ChartPoint (m.X, lowCropValue));
							dest.Add (m);
						}
					} else {
						ChartPoint m = new ChartPoint (p.X, lowCropValue);
						dest.Add (m);
					}
				} else if (p.Y > higherLimit) {
					if (i > 0) {
						ChartPoint q = src[i - 1];
						if (q.Y < higherLimit) {
							ChartPoint m = ChartPoint.HIntersect (q, p, higherLimit);
							dest.Add (m);
							if (higherLimit != highCropValue)
								dest.Add (new ChartPoint (m.X, highCropValue));
						}
					} else {
						ChartPoint m = new ChartPoint (p.X, highCropValue);
						dest.Add (m);
					}
					if (i < src.Count - 1) {
						ChartPoint q = src[i + 1];
						if (q.Y < higherLimit) {
							ChartPoint m = ChartPoint.HIntersect (p, q, higherLimit);
							if (higherLimit != highCropValue)
								dest.Add (new ChartPoint (m.X, highCropValue));
							dest.Add (m);
						}
					} else {
						ChartPoint m = new ChartPoint (p.X, highCropValue);
						dest.Add (m);
					}
				} else
					dest.Add (p);
			}
			return dest;
		}

		public static List<ChartPoint> XCrop (List<ChartPoint> src,
										decimal lowerLimit,
										decimal lowCropValue,
										decimal higherLimit,
										decimal highCropValue)
		{
			List<ChartPoint> dest = new List<ChartPoint> ();
			for (int i = 0; i < src.Count; i++) {
				ChartPoint p = src[i];
				// The same walk as YCrop with the axes swapped. Crossings come from VIntersect at
				// the X limit, and replacement points keep the crossing's Y.
				if (p.X < lowerLimit) {
					if (i > 0) {
						ChartPoint q = src[i - 1];
						if (q.X > lowerLimit) {
							ChartPoint m = ChartPoint.VIntersect (q, p, lowerLimit);
							dest.Add (m);
							if (lowerLimit != lowCropValue)
								dest.Add (new ChartPoint (lowCropValue, m.Y));
						}
					} else {
						ChartPoint m = new ChartPoint (lowCropValue, p.Y);
						dest.Add (m);
					}
					if (i < src.Count - 1) {
						ChartPoint q = src[i + 1];
						if (q.X > lowerLimit) {
							ChartPoint m = ChartPoint.VIntersect (p, q, lowerLimit);
							if (lowerLimit != lowCropValue)
								dest.Add (new ChartPoint (lowCropValue, m.Y));
							dest.Add (m);
						}
					} else {
						ChartPoint m = new ChartPoint (lowCropValue, p.Y);
						dest.Add (m);
					}
				} else if (p.X > higherLimit) {
					if (i > 0) {
						ChartPoint q = src[i - 1];
						if (q.X < higherLimit) {
							ChartPoint m = ChartPoint.VIntersect (q, p, higherLimit);
							dest.Add (m);
							if (higherLimit != highCropValue)
								dest.Add (new ChartPoint (highCropValue, m.Y));
						}
					} else {
						ChartPoint m = new ChartPoint (highCropValue, p.Y);
						dest.Add (m);
					}
					if (i < src.Count - 1) {
						ChartPoint q = src[i + 1];
						if (q.X < higherLimit) {
							ChartPoint m = ChartPoint.VIntersect (p, q, higherLimit);
							if (higherLimit != highCropValue)
								dest.Add (new ChartPoint (highCropValue, m.Y));
							dest.Add (m);
						}
					} else {
						ChartPoint m = new ChartPoint (highCropValue, p.Y);
						dest.Add (m);
					}
				} else
					dest.Add (p);
			}
			return dest;
		}
		public static List<ChartPoint> Offset (List<ChartPoint> src,
										decimal xOffset,
										decimal yOffset)
		{
			List<ChartPoint> dest = new List<ChartPoint> ();
			foreach (ChartPoint p in src)
				dest.Add (new ChartPoint (p.X + xOffset, p.Y + yOffset));
			return dest;
		}
	}
}
