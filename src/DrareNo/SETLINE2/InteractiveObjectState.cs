/*
 * Tracks keyed conditions of an object, each at a normal, warning, error or active level with an
 * optional message, and reports the overall level and the messages behind it. Set and Reset take
 * valueLock and move the key between the level lists through SetSilently and ResetSilently. They
 * raise OnPropertyUpdated only when a list or a message actually changed. State and StateString
 * read under the same lock, ranking error over warning, warning over active and active over
 * normal.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace DrareNo.SETLINE2
{
  public enum IOStateLevels
  {
    NORMAL = 0,		// The lowest level must have index 0
    WARNING = 1,
    ERROR = 2,
    ACTIVE = 3,		// a running activity (a script): ranks between NORMAL and WARNING
    /// <summary>
    /// Aliases share the base numeric values, so Critical and FAIL equal ERROR and take the ERROR
    /// case in SetSilently.
    /// </summary>
    Warning = WARNING, Error = ERROR, Critical = ERROR, FAIL = ERROR,
    Info = NORMAL, Information = NORMAL, Success = NORMAL, READY = NORMAL, TRANSPARENT = NORMAL
  };


  public enum IOStateKeys
  {
    EXPORT_TO_FILE,
    EXPORT_TO_PRINTER,
    NO_REPLY_FROM_PEER,
    POLLING_TASK,
    REPORT_MODIFIED,
    SCRIPT_RUNNING,
    /// <summary>
    /// None, Empty, IO and FileIO have the same value as EXPORT_TO_FILE, so as state keys they
    /// compare equal to it.
    /// </summary>
    RUNNING = SCRIPT_RUNNING, CONFIGURATION = REPORT_MODIFIED, DeviceIO = EXPORT_TO_PRINTER,
    IO = EXPORT_TO_FILE, FileIO = EXPORT_TO_FILE, None = EXPORT_TO_FILE, Empty = EXPORT_TO_FILE
  };


  /// <summary>
  /// Collects keyed messages at four levels; a key sits in at most one level list at a time.
  /// </summary>
  public class InteractiveObjectState : InteractiveProperty
  {
    private readonly List<object> normalKeys = new List<object>();
    private readonly List<object> warningKeys = new List<object>();
    private readonly List<object> errorKeys = new List<object>();
    private readonly List<object> activeKeys = new List<object>();
    /// <summary>
    /// Message per key, read with "as string" so a key with no entry yields null.
    /// </summary>
    private readonly System.Collections.Hashtable stringsForKeys = new System.Collections.Hashtable();

    /// <summary>
    /// Guards all four lists and stringsForKeys; the private helpers assume it is already held.
    /// </summary>
    private readonly object valueLock = new object();


    public InteractiveObjectState(InteractiveObject io, string name, bool readOnly)
      : base(io, name, readOnly)
    {
    }


    public override void Reset()
    {
      lock (valueLock)
      {
        normalKeys.Clear();
        warningKeys.Clear();
        errorKeys.Clear();
        activeKeys.Clear();
        stringsForKeys.Clear();

        // Notifies even when nothing was set.
        OnPropertyUpdated();
      }
    }


    // caller must lock object!
    private bool ResetSilently(object key, bool removeFromNormals, bool removeFromWarnings, bool removeFromErrors)
    {
      bool updated = false;

      if (removeFromNormals && normalKeys.Contains(key))
      {
        normalKeys.Remove(key);
        updated = true;
      }
      
      if (removeFromWarnings && warningKeys.Contains(key))
      {
        warningKeys.Remove(key);
        updated = true;
      }
      
      if (removeFromErrors && errorKeys.Contains(key))
      {
        errorKeys.Remove(key);
        updated = true;
      }

      // A key leaves ACTIVE whatever level it is set to or reset from.
      updated |= activeKeys.Remove(key);
      return updated;
    }


    // caller must lock object!
    private bool SetSilently(IOStateLevels cat, object key, string text)
    {
      bool updated = false;
      bool removed = false;
      bool added = false;

      switch (cat)
      {
        case IOStateLevels.NORMAL:
          // Setting NORMAL drops the key from the warning, error and active lists only, so an
          // existing normal entry stays in place.
          removed = ResetSilently(key, false, true, true);
          if (!normalKeys.Contains(key))
          {
            normalKeys.Add(key);
            added = true;
          }
          break;

        case IOStateLevels.WARNING:
          removed = ResetSilently(key, true, false, true);
          if (!warningKeys.Contains(key))
          {
            warningKeys.Add(key);
            added = true;
          }
          break;

        case IOStateLevels.ERROR:
          // ERROR also clears the key from errorKeys and re-adds it at the end, so setting an
          // existing error again always reports a change and reorders the list.
          removed = ResetSilently(key, true, true, true);
          if (!errorKeys.Contains(key))
          {
            errorKeys.Add(key);
            added = true;
          }
          break;

        case IOStateLevels.ACTIVE:
          // ACTIVE likewise removes and re-adds the key, so setting it again always counts as a
          // change.
          removed = ResetSilently(key, true, true, true);
          activeKeys.Add(key);
          added = true;
          break;

        default:
          throw new ArgumentException();
      } // switch (cat)

      string oldText = stringsForKeys[key] as string;
      // String.Compare treats two nulls as equal and null as less than any string, so a null text
      // on a new key is no change, while changed text alone is enough to notify.
      if (String.Compare(text, oldText) != 0)  /* text != oldText */
      {
        stringsForKeys[key] = text;
        updated = true;
      }

      return (removed || added || updated);
    }


    public void SetReset(IOStateLevels cat, object key, string text, bool setReset)
    {
      // With setReset false, cat and text are ignored and the key leaves every level, though its
      // message stays in stringsForKeys until Reset() clears it.
      if (setReset)
        this.Set(cat, key, text);
      else
        this.Reset(key);
    }


    public void Set(IOStateLevels cat, object key, string text)
    {
      lock (valueLock)
      {
        if (SetSilently(cat, key, text))
          OnPropertyUpdated();
      }
    }


    public void Reset(object key)
    {
      lock (valueLock)
      {
        if (ResetSilently(key, true, true, true))
          OnPropertyUpdated();
      }
    }


    public bool HasError(object key)
    {
      lock (valueLock)
      {
        return errorKeys.Contains(key);
      }
    }


    public bool Has(object key)
    {
      lock (valueLock)
      {
        // HasError takes valueLock again; C# lock is re-entrant on the same thread, so this does
        // not block.
        if (HasError(key))
          return true;
        else if (warningKeys.Contains(key))
          return true;
        else
          return normalKeys.Contains(key) || activeKeys.Contains(key);
      }
    }


    public IOStateLevels State
    {
      get
      {
        lock (valueLock)
        {
          // The order here, not the enum numbers, sets the rank; a state with no keys reads
          // NORMAL.
          if (errorKeys.Count > 0)
            return IOStateLevels.ERROR;
          else if (warningKeys.Count > 0)
            return IOStateLevels.WARNING;
          else if (activeKeys.Count > 0)
            return IOStateLevels.ACTIVE;
          else
            return IOStateLevels.NORMAL;
        }
      }
    }

    public string StateString
    {
      get
      {
        System.Text.StringBuilder sb;

        lock (valueLock)
        {
          sb = new StringBuilder();

          object k;
          string msg;

          // Only the messages of the highest populated level are listed, one per line in list
          // order; keys with null or empty text are skipped.
          if (errorKeys.Count != 0)
          {
            foreach (object errorKey in errorKeys)
            {
              k = errorKey;
              msg = stringsForKeys[k] as string;
              if ((!String.IsNullOrEmpty(msg)))
              {
                sb.AppendLine(msg);
              }
            }
          }
          else if (warningKeys.Count != 0)
          {
            foreach (object warningKey in warningKeys)
            {
              k = warningKey;
              msg = stringsForKeys[k] as string;
              if ((!String.IsNullOrEmpty(msg)))
              {
                sb.AppendLine(msg);
              }
            }
          }
          else
          {
            // Active messages take the place of normal ones whenever any key is active.
            foreach (object normalKey in (activeKeys.Count != 0 ? activeKeys : normalKeys))
            {
              k = normalKey;
              msg = stringsForKeys[k] as string;
              if ((!String.IsNullOrEmpty(msg)))
              {
                sb.AppendLine(msg);
              }
            }
          }
        }

        return sb.ToString();
      }
    }
  }
}
