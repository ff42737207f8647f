/*
 * Holds a table of paired decimal X and Y values, a default pair to return to, and the cached X
 * and Y minimum and maximum. Update and Write validate the new arrays and, under valueLock, store
 * them only when they differ. They then rescan the extremes and raise a notification, differing
 * only in OnPropertyUpdated versus OnPropertyWritten. Reset swaps the defaults back the same way,
 * SetYSilently edits one Y entry with no notification, and readers such as GetX, GetY and Size
 * take no lock.
 */
using System;


using System.Windows.Forms;
using System.Drawing;


using DrareNo.SETLINE2;

namespace DrareNo.SETLINE2.Devices
{
  public class InteractiveTable : InteractiveProperty
  {
    protected readonly object valueLock = new object();
    // without lock, makes sure you have 'xValues' <-> 'yValues' consistency for each read

    private readonly decimal[] defaultX;
    private readonly decimal[] defaultY;
    /// <summary>
    /// Current arrays; Update, Write and Reset always replace both together under valueLock, so
    /// ScanMinMax sees matching lengths.
    /// </summary>
    private decimal[] xValues;
    private decimal[] yValues;

    private decimal xMin = decimal.MaxValue;
    private decimal xMax = decimal.MinValue;
    private decimal yMin = decimal.MaxValue;
    private decimal yMax = decimal.MinValue;



    public InteractiveTable(InteractiveObject io, string name, bool readOnly,
                              decimal[] x,
                              decimal[] y)
      : base(io, name, readOnly)
    {
      // Rejects null arrays or unequal lengths before anything is stored; the loop in ScanMinMax
      // indexes both arrays by the X length.
      CheckArguments(x, y);

      // backings
      defaultX = x;
      defaultY = y;

      // state
      xValues = defaultX;
      // No copy is made: the current state starts as the very default arrays, which is why
      // SetYSilently clones before editing.
      yValues = defaultY;

      ScanMinMax();
    }


    // protected constructor, for derived classes.
    protected InteractiveTable(InteractiveObject io, string name, bool readOnly)
      : base(io, name, readOnly)
    {
    }



    public override void Reset()
    {
      // Reverts only when the current values differ from the defaults, so a table already at its
      // defaults raises no notification.
      lock (valueLock)
        if (!(Toolkit.AreEquals(this.xValues, this.defaultX) && Toolkit.AreEquals(this.yValues, this.defaultY)))
        {
          this.xValues = this.defaultX;
          this.yValues = this.defaultY;
          ScanMinMax();
          OnPropertyUpdated();
        }
    }

    protected void CheckArguments(decimal[] x, decimal[] y)
    {
      if (x == null || y == null)
        throw new ArgumentNullException();
      // Each index pairs one X with one Y, so the lengths must match; two empty arrays pass.
      if (x.Length != y.Length)
        throw new ArgumentException();
    }

    public virtual void Update(decimal[] x, decimal[] y)
    {
      CheckArguments(x, y);

      lock (valueLock)
      {
        if (
          !Toolkit.AreEquals(this.xValues, x) ||
          !Toolkit.AreEquals(this.yValues, y))
        {
          // The caller's arrays are kept by reference, so later changes the caller makes to them
          // show through GetX and GetY without a rescan of the extremes.
          this.xValues = x;
          this.yValues = y;

          ScanMinMax();

          // Notification runs while valueLock is still held and after the rescan, so handlers
          // reading XMin through YMax see the new values.
          OnPropertyUpdated();
          DebugOutput();
        }
      }
    }

    public virtual void Write(decimal[] x, decimal[] y)
    {
      CheckArguments(x, y);

      lock (valueLock)
      {
        if (
          !Toolkit.AreEquals(this.xValues, x) ||
          !Toolkit.AreEquals(this.yValues, y))
        {
          this.xValues = x;
          this.yValues = y;

          ScanMinMax();

          // Same path as Update, but it signals a write through OnPropertyWritten instead of an
          // update.
          OnPropertyWritten();
          DebugOutput();
        }
      }
    }

    private void DebugOutput()
    {
    }


    // caller must lock object!
    private void ScanMinMax()
    {
      // An empty table reports zero for all four extremes instead of leaving the MaxValue and
      // MinValue sentinels.
      if (xValues.Length == 0)
      {
        xMin = 0;
        xMax = 0;
        yMin = 0;
        yMax = 0;
      }
      else
      {
        xMin = decimal.MaxValue;
        xMax = decimal.MinValue;
        yMin = decimal.MaxValue;
        yMax = decimal.MinValue;

        // Example: x {1, 3, 2} with y {5, -1, 4} ends with XMin 1, XMax 3, YMin -1 and YMax 5.
        for (int q = 0; q < xValues.Length; q++)
        {
          if (this.xValues[q] < xMin) xMin = this.xValues[q];
          if (this.xValues[q] > xMax) xMax = this.xValues[q];
          if (this.yValues[q] < yMin) yMin = this.yValues[q];
          if (this.yValues[q] > yMax) yMax = this.yValues[q];
        }
      }
    }


    /// <summary>
    /// Reads without valueLock; an index outside 0 to Size-1 throws IndexOutOfRangeException from
    /// the array access.
    /// </summary>
    public virtual decimal GetX(int index)
    {
      return
        this.xValues[index];
    }


    public virtual decimal GetY(int index)
    {
      return
        this.yValues[index];
    }


    /// <summary>
    /// Changes one Y value in place with no lock, no notification and no min/max rescan; returns
    /// true when the value differed. The defaults are copied first, so Reset can restore them.
    /// </summary>
    public bool SetYSilently(int index, decimal value)
    {
      // Reference comparison: the first edit after construction or Reset clones the defaults, and
      // later edits reuse that copy.
      if (yValues == defaultY)
        yValues = (decimal[])defaultY.Clone();
      decimal oldValue = yValues[index];
      yValues[index] = value;

      return (oldValue != value);
    }


    public virtual int Size
    {
      get
      {
        return
          xValues.Length;
      }
    }

    public virtual decimal XMin
    {
      get
      {
        return xMin;
      }
    }

    public virtual decimal XMax
    {
      get
      {
        return xMax;
      }
    }

    public virtual decimal YMin
    {
      get
      {
        return yMin;
      }
    }

    public virtual decimal YMax
    {
      get
      {
        return yMax;
      }
    }


    /// <summary>
    /// The base class accepts the whole decimal range as input; these bounds are virtual so a
    /// derived table can narrow them.
    /// </summary>
    public virtual decimal XMinInput
    {
      get
      {
        return decimal.MinValue;
      }
    }

    public virtual decimal XMaxInput
    {
      get
      {
        return decimal.MaxValue;
      }
    }

    public virtual decimal YMinInput
    {
      get
      {
        return decimal.MinValue;
      }
    }

    public virtual decimal YMaxInput
    {
      get
      {
        return decimal.MaxValue;
      }
    }


    private bool AreEqual(decimal[] a1, decimal[] a2)
    {
      // A null on either side, including both null, counts as not equal.
      if (a1 == null || a2 == null)
        return false;

      if (a1.Length != a2.Length)
        return false;

      for (int q = 0; q < a1.Length; q++)
        if (a1[q] != a2[q])
          return false;

      return true;
    }


    public bool EqualsTo(InteractiveTable table)
    {
      if (table == null) return false;

      // Reads the other table's arrays without taking either table's lock.
      if (AreEqual(this.xValues, table.xValues) && AreEqual(this.yValues, table.yValues))
        return true;
      else
        return false;
    }


    public bool EqualsTo(decimal[] x, decimal[] y)
    {
      if (x == null || y == null) return false;

      if (AreEqual(this.xValues, x) && AreEqual(this.yValues, y))
        return true;
      else
        return false;
    }


    public static decimal[] CreateIncrementedArray(int first, int last)
    {
      // Example: first 2 and last 5 give n 4 and {2, 3, 4, 5}; a last below first makes n zero or
      // less and throws.
      int n = 1 + last - first;
      if (n <= 0) throw new ArgumentException();

      decimal[] a = new decimal[n];
      for (int q = 0; q < n; q++)
        a[q] = first + q;

      return a;
    }


    public static decimal[] CreateFilledArray(int filler, int count)
    {
      // A count of zero gives an empty array; a negative count makes the allocation throw
      // OverflowException.
      decimal[] a = new decimal[count];
      for (int q = 0; q < count; q++)
        a[q] = filler;

      return a;
    }

  }
}
