/*
 * Reads, writes and removes string settings as named values under one key in the current user's
 * registry hive, at the path held by BaseKey. Writing and removing create the key if it is
 * missing, while reading returns null instead. Removal swallows every exception, and the other
 * calls let exceptions propagate.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DrareNo
{
  public static class RegistryToolkit
  {
    // BASE KEY
    private static string registryBase = @"Software\DrareNo\SETLINE2";
    public static string BaseKey
    {
      get
      {
        return registryBase;
      }
      set
      {
        registryBase = value;
      }
    }

    // KEYS
    public static readonly string KEY_SAVE_SCREENSHOT_PATH = "last_save_screenshot_path";
    /// <summary>
    /// These strings are the value names stored in the registry. Renaming one leaves values saved
    /// under the old name unread.
    /// </summary>
    public static readonly string KEY_SAVE_CHARTS_PATH = "last_save_cahrts_path";
    public static readonly string KEY_SAVE_APP_VERSION = "installed_app_version";
    public static readonly string KEY_NOTIFIER_SOUND = "notifier_sound";
    public static string KeyForScanDir(int index) 
    { 
      return "scan_dir_" + index;
    }
    public static string KeyForMostRecentlyUsedWorkspace(int index)
    {
      return "recent_workspace_" + index;
    }

    // REMOVE VALUE
    public static void RemoveValue(string key)
    {
      RegistryKey reg;

      // The empty catch also hides the exception DeleteValue raises when the value is absent, so
      // removing a missing setting fails silently.
      try 
      {

        reg = Registry.CurrentUser.OpenSubKey(BaseKey, true);
        if (reg == null)
          reg = Registry.CurrentUser.CreateSubKey(BaseKey);

        using (RegistryKey key_x = reg)
        {
          // Remove value
          key_x.DeleteValue(key);
          // Close
          key_x.Close();
        }

      }
      catch { }

      finally { }
    }

    // WRITE
    public static void WriteValue(string key, string value)
    {
      RegistryKey reg;

      // A null key or value makes the call return without doing anything.
      if (key == null || value == null)
        return;

      try {

        reg = Registry.CurrentUser.OpenSubKey(BaseKey, true);
        if (reg == null)
          reg = Registry.CurrentUser.CreateSubKey(BaseKey);

        using (RegistryKey key_x = reg) 
        {
          // Write value
          key_x.SetValue(key, value);
          // Close
          key_x.Close();
        }

      }
      finally { }
    }

    // READ
    public static Object ReadValue(string key)
    {
      RegistryKey reg;
      Object value = null;

      try 
      {

        reg = Registry.CurrentUser.OpenSubKey(BaseKey, true);
        // A missing key returns null here without creating it, and a missing value inside the key
        // also gives null, from GetValue.
        if (reg == null)
          return null;

        using (RegistryKey key_x = reg)
        {
          // Read value
          value = key_x.GetValue(key);
          // Close
          key_x.Close();
        }

      }
      finally { }

      return value;
    }
 
  } 
}
