/*
 * Registers and checks a file-type association for the current user under Software\Classes in the
 * registry. Associate points the extension key at a program ID, then writes the description,
 * DefaultIcon and Shell\Open\Command values under that program ID. IsAssociated reads the same
 * keys back. Both methods open their root through GetRoot and dispose every key they open. Both
 * catch any exception and only log it, so callers never see an error.
 */
using PhotoSearch.util;
using System;
using Microsoft.Win32;

namespace PhotoSearch.component
{
    /// <summary>
    /// Usage:
    ///     FileAssociation.Associate(".ico", "Photoapple.ico", "Photoapple ico","ico", @"D:\Program Files\Icon Tester\IconTester.exe");
    /// </summary>
    public class FileAssociation
    {        
        public static object TextUtil{ get; private set; }

        /// <summary>
        /// Return
        ///     HKEY_CURRENT_USER\Software\Classes, where Windows reads the user's file associations
        /// </summary>
        private static RegistryKey GetRoot()
        {
            // CreateSubKey opens the key if it exists and creates it otherwise, opened writable;
            // the caller owns the returned key and must dispose it.
            return Registry.CurrentUser.CreateSubKey(@"Software\Classes");
        }

        /// <summary>
        /// Writes are not transactional: if a later step throws, keys written earlier stay and the
        /// exception is only logged. Default values that already exist are overwritten.
        /// </summary>
        public static void Associate(String extension, String progID, String description, String icon, String application)
        {
            try
            {
                using (RegistryKey root = GetRoot())
                {
                    //
                    //  写入后缀键值对
                    //
                    using (RegistryKey extKey = root.CreateSubKey(extension))
                    {
                        extKey.SetValue("", progID); //".ico"，“Paint.Picture”
                    }

                    // With an empty program ID, nothing below is written.
                    if (progID != null && progID.Length > 0)
                    {
                        //
                        //  写入程序
                        //
                        using (RegistryKey key = root.CreateSubKey(progID)) //"Paint.Picture"
                        {
                            // Description, icon and application are each optional; one that
                            // StringUtil.IsEmpty reports empty is not written, leaving any earlier
                            // value in place.
                            if (!StringUtil.IsEmpty(description))
                            { //"XXXX Image"
                                key.SetValue("", description);
                            }
                            if (!StringUtil.IsEmpty(icon))
                            { //"PAINT.EXE,1"
                                using (RegistryKey iconKey = key.CreateSubKey("DefaultIcon"))
                                {
                                    iconKey.SetValue("", icon);
                                }
                            }
                            if (!StringUtil.IsEmpty(application))
                            {//mspaint.exe \"%1\""
                                // The application path and %1 are each quoted, so both stay one
                                // argument even with spaces.
                                using (RegistryKey commandKey = key.CreateSubKey(@"Shell\Open\Command"))
                                {
                                    commandKey.SetValue("", "\"" + application + "\" \"%1\""); //打开文件时执行
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.E(e);
            }
        }


        /// <summary>
        /// Returns true only when the program ID key exists and the extension key's default value
        /// equals progID. Object.Equals compares the strings exactly, so a value that differs only
        /// in letter case gives false.
        /// </summary>
        public static bool IsAssociated(String extension, String progID)
        {
            try
            {
                using (RegistryKey root = GetRoot())
                {
                    //如果不存在应用程序，直接返回false
                    using (RegistryKey appKey = root.OpenSubKey(progID, false))
                    {
                        if (appKey == null)
                        {
                            return false;
                        }
                    }

                    using (RegistryKey rk = root.OpenSubKey(extension, false))
                    {
                        if (rk == null)
                        {
                            return false;
                        }

                        object value = rk.GetValue("");

                        if (value == null || !Object.Equals(value, progID))
                        {
                            return false;
                        }

                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                // Any registry failure is logged and reported as not associated.
                LogUtil.E(e);
            }
            return false;
        }

    }
}
