/*
 * Fetches current weather for the coordinates in the caller's LocationInfo from the OpenWeatherMap
 * web service, writes the parsed values into the caller's WeatherInfo, and maps the weather type
 * to an icon path. The request is asynchronous, so the coordinates must be set before calling, and
 * the results exist only after Callback_GetWeather has run. GetWeatherInfo asks for Chinese
 * descriptions and GetWeatherInfoEng omits the language, but both share the same callback. Errors
 * go to message and App.ErrorMessage, and the raw reply goes to App.weatherReturn.
 */
using System;
using System.Net;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Windows;

namespace HuaYin
{
    class WeatherHelper
    {
        private string _message;
        /// <summary>
        /// Set only on failure paths, so a later success does not clear it.
        /// </summary>
        public string message { get { return _message; } set { _message = value; } }

        private LocationInfo locationInfo;
        private WeatherInfo weatherInfo;
        /// <summary>
        /// Keeps the caller's objects, so the caller observes the results.
        /// </summary>
        public WeatherHelper(LocationInfo li, WeatherInfo wi)
        {
            locationInfo = li;
            weatherInfo = wi;
        }
        /// <summary>
        /// 向服务器发送用于查询天气信息的URI
        /// </summary>
        public void GetWeatherInfo()
        {
            try
            {
                // lang=zh_cn returns the description in Chinese. No units parameter is sent, so
                // temperature and pressure come in the service's default units.
                string url = String.Format(CultureInfo.InvariantCulture, "http://api.openweathermap.org/data/2.5/weather?lat={0}&lon={1}&cnt=1&lang=zh_cn&APPID=YOUR_OPENWEATHERMAP_APPID", locationInfo.latitude, locationInfo.longitude);
                Debug.WriteLine("weather URI is ready");
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = "GET";
                Debug.WriteLine("weather request is ready");
                // Returns at once; the catch here covers only building or starting the request,
                // not the response.
                httpWebRequest.BeginGetResponse(new AsyncCallback(Callback_GetWeather), httpWebRequest);
            }
            catch (Exception e)
            {
                App.ErrorMessage = String.Format("获取天气信息创建连接时发生异常: {0} , {1} , {2}", locationInfo.longitude, locationInfo.latitude, e.Message);
                Debug.WriteLine(e.Message);
                message = e.Message;
            }
        }

        public void GetWeatherInfoEng()
        {
            try
            {
                // Same query without lang, so the description comes in the service's default
                // language.
                string url = String.Format(CultureInfo.InvariantCulture, "http://api.openweathermap.org/data/2.5/weather?lat={0}&lon={1}&cnt=1&APPID=YOUR_OPENWEATHERMAP_APPID", locationInfo.latitude, locationInfo.longitude);
                Debug.WriteLine("weather URI is ready(eng)");
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = "GET";
                Debug.WriteLine("weather request is ready(eng)");
                httpWebRequest.BeginGetResponse(new AsyncCallback(Callback_GetWeather), httpWebRequest);
            }
            catch (Exception e)
            {
                App.ErrorMessage = String.Format("获取天气信息创建连接时发生异常: {0} , {1} , {2}", locationInfo.longitude, locationInfo.latitude, e.Message);
                Debug.WriteLine(e.Message);
                message = e.Message;
            }
        }

        private void Callback_GetWeather(IAsyncResult result)
        {
            Debug.WriteLine("weather, now is in callback");
            try
            {
                // EndGetResponse throws on network or HTTP errors, and the outer catch records
                // them.
                HttpWebRequest httpWebRequest = (HttpWebRequest)result.AsyncState;
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.EndGetResponse(result))
                {
                    using (Stream stream = httpWebResponse.GetResponseStream())
                    {
                        Debug.WriteLine("weather, stream is down");
                        using (StreamReader streamReader = new StreamReader(stream))
                        {
                            string content = streamReader.ReadToEnd();
                            Debug.WriteLine("weather, content is down");
                            //如果返回的内容不为空
                            if (!string.IsNullOrEmpty(content))
                            {
                                // Stored before parsing, so the raw reply is kept even if parsing
                                // fails.
                                App.weatherReturn = content;
                                Debug.WriteLine(content);
                                // No status field is checked, so any non-empty reply is parsed. A
                                // reply without main or weather throws on a null access and lands
                                // in the catch.
                                JObject jObject = JObject.Parse(content);
                                Debug.WriteLine("weather, json is ok");
                                // Fields are written one at a time, so an exception part-way
                                // through leaves earlier fields updated and later ones with their
                                // old values.
                                weatherInfo.Temp = Convert.ToDouble(jObject["main"]["temp"]);                               
                                weatherInfo.humidity = Convert.ToDouble(jObject["main"]["humidity"]);
                                weatherInfo.pressure = Convert.ToDouble(jObject["main"]["pressure"]);
                                // Only the first entry of the weather array is used.
                                JToken jToken = jObject["weather"].First;
                                weatherInfo.weatherId = Convert.ToInt32(jToken["id"]);
                                weatherInfo.weatherContent = jToken["description"].ToString();
                                weatherInfo.weatherIcon = jToken["icon"].ToString();
                                weatherInfo.weather = jToken["main"].ToString();
                                Debug.WriteLine("=====weather=====\ntemp: {0}\nhumidity:{1}\npressure:{2}\nweather:{3}, weather id:{4}\nContent:{5}",
                                    weatherInfo.Temp, weatherInfo.humidity, weatherInfo.pressure, weatherInfo.weather, weatherInfo.weatherId, weatherInfo.weatherContent);
                                App.ErrorMessage = String.Format("获取天气信息已经完成");
                            }
                            else //天气信息为空
                            {
                                App.weatherReturn = string.Empty;
                                App.ErrorMessage = "获取天气信息时返回空";
                                // On an empty reply, every field of weatherInfo keeps its previous
                                // value.
                                message = "服务器返回错误: 内容为空！";
                            }
                        }
                    }
                }
                Debug.WriteLine("Weather down");
            }
            catch (Exception e) 
            {
                Debug.WriteLine("Weather Exception: " + e.Message);
                // Every callback failure ends here, including missing keys and conversion errors,
                // with the coordinates included in App.ErrorMessage.
                App.ErrorMessage = String.Format("获取天气信息时发生异常: {0} , {1} , {2}", locationInfo.longitude, locationInfo.latitude, e.Message);
                message = e.Message;
            }
        }

        //根据当前天气类型选择对应的气象图标
        public string GetWeatherTypeIconUri()
        {
            // Only Clear varies with the time of day, using the same night window as
            // Helper.GetWeatherLarge (19:00 to 05:59). Fog and Clouds get one icon each here.
            // Unmatched types, including null, get the unknown icon.
            switch (weatherInfo.GetWeatherType)
            {
                case "Thunderstorm":
                    return "/Images/weatherThunder.png";
                case "Rain":
                    return "/Images/weatherRain.png";
                case "Snow":
                    return "/Images/weatherSnow.png";
                case "Fog":
                    return "/Images/weatherFog.png";
                case "Clouds":
                    return "/Images/weatherOvercast.png";
                case "Clear":
                    if (DateTime.Now.Hour >= 19 || DateTime.Now.Hour <= 5)
                    {
                        return "/Images/weatherMoon.png";
                    }
                    else
                    {
                        return "/Images/weatherSun.png";
                    }
                default:
                    return "/Images/weatherUnknown.png";
            }
        }
    }
}
