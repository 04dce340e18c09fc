/*
 * Wraps the application's isolated storage settings as typed properties. Each getter reads through
 * GetValueOrDefault and gets a constant default when its key is absent. Each setter writes through
 * AddOrUpdateValue and calls Save only when that reports a change.
 * IsolatedStorageSettings.ApplicationSettings is one shared store, so every AppSettings instance
 * reads and writes the same values. App reads the three string settings at launch and writes them
 * back in its unhandled-exception handler.
 */
using System;
using System.IO.IsolatedStorage;

namespace HuaYin
{
    public class AppSettings
    {
        //相机操作后是否继续运行
        const string RunCameraEverySettingsKeyName = "RunCameraEvery";
        /// <summary>
        /// Default returned when the RunCameraEvery key has never been written.
        /// </summary>
        const bool RunCameraEveryDefault = true;

        //是否以英文添加水印
        const string UseEnglishWeatherAndLocationMarkSettingsKeyName = "UseEnglishWeatherAndLocationMark";
        const bool UseEnglishWeatherAndLocationMarkDefault = false;

        //位置和天气返回信息
        const string locationReturnKeyName = "locationReturn";
        const string weatherReturnKeyName = "weatherReturn";
        const string ErrorMessageKeyName = "ErrorMessage";
        /// <summary>
        /// Empty-string defaults, so the string properties give "" rather than null for a key that
        /// was never stored.
        /// </summary>
        const string locationReturnDefault = "";
        const string weatherReturnDefault = "";
        const string ErrorMessageDefault = "";

        // Constructor
        public AppSettings()
        {
            // If fetching the store throws, the exception is only written to debug output and
            // settings is left unassigned.
            try
            {
                // Get the settings for this application.
                settings = IsolatedStorageSettings.ApplicationSettings;

            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("Exception while using IsolatedStorageSettings: " + e.ToString());
            }
        }

        /// <summary>
        /// 新增或更新设置
        /// </summary>
        /// <param name="Key" />设置名</param>
        /// <param name="value" />设置值</param>
        /// <returns></returns>
        public bool AddOrUpdateValue(string Key, Object value)
        {
            // A true result means the in-memory store was modified, and the setters below use it
            // to decide whether to persist.
            bool valueChanged = false;

            // If the key exists
            if (settings.Contains(Key))
            {
                // If the value has changed
                if (settings[Key] != value)
                {
                    settings[Key] = value;
                    valueChanged = true;
                }
            }
            else
            {
                settings.Add(Key, value);
                valueChanged = true;
            }
            return valueChanged;
        }

        //获取设置值或者默认值
        public valueType GetValueOrDefault<valueType>(string Key, valueType defaultValue)
        {
            valueType value;

            // If the key exists, retrieve the value.
            if (settings.Contains(Key))
            {
                // A direct cast: the stored object must be of valueType, or an
                // InvalidCastException is thrown. For example, a string stored under a bool key
                // fails here.
                value = (valueType)settings[Key];
            }
            // Otherwise, use the default value.
            else
            {
                value = defaultValue;
            }
            return value;
        }
        //保存设置
        public void Save()
        {
            // Persists all pending in-memory changes to isolated storage in one call.
            settings.Save();
        }
        /// <summary>
        /// Assigned only in the constructor; every read and write in this class goes through it.
        /// </summary>
        IsolatedStorageSettings settings;

        //获取与设置操作后是否继续运行
        public bool RunCameraEverySettings
        {
            get
            {
                return GetValueOrDefault<bool>(RunCameraEverySettingsKeyName, RunCameraEveryDefault);
            }
            set
            {
                // Same pattern in every setter: add or update the value first, then save only when
                // it changed.
                if (AddOrUpdateValue(RunCameraEverySettingsKeyName, value))
                {
                    Save();
                }
            }
        }

        //获取与设置是否以英文添加水印
        public bool UseEnglishWeatherAndLocationMarkSettings
        {
            get
            {
                return GetValueOrDefault<bool>(UseEnglishWeatherAndLocationMarkSettingsKeyName, UseEnglishWeatherAndLocationMarkDefault);
            }
            set
            {
                if (AddOrUpdateValue(UseEnglishWeatherAndLocationMarkSettingsKeyName, value))
                {
                    Save();
                }
            }
        }

        //获取与设置位置返回信息
        public string locationReturnSettings
        {
            get
            {
                return GetValueOrDefault<string>(locationReturnKeyName, locationReturnDefault);
            }
            set
            {
                // App's unhandled-exception handler assigns the static App.locationReturn here, so
                // a value that is still current is carried to the next launch.
                if (AddOrUpdateValue(locationReturnKeyName, value))
                {
                    Save();
                }
            }
        }

        //获取与设置天气返回信息
        public string weatherReturnSettings
        {
            get
            {
                return GetValueOrDefault<string>(weatherReturnKeyName, weatherReturnDefault);
            }
            set
            {
                if (AddOrUpdateValue(weatherReturnKeyName, value))
                {
                    Save();
                }
            }
        }

        //获取与设置错误信息
        public string ErrorMessageSettings
        {
            get
            {
                return GetValueOrDefault<string>(ErrorMessageKeyName, ErrorMessageDefault);
            }
            set
            {
                if (AddOrUpdateValue(ErrorMessageKeyName, value))
                {
                    Save();
                }
            }
        }
    }
}
