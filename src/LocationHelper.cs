/*
 * Gets the device position once and turns it into a city and district name through a
 * reverse-geocoding web service. The caller's LocationInfo is shared. The watcher's status handler
 * writes longitude and latitude into it, and the response callback writes cityName and district
 * into it. GetPosition only starts the watcher, and the coordinates arrive later. Both lookup
 * methods send the same query and share one callback; they differ only in the Accept-Language
 * header. Failures are reported through message and App.ErrorMessage, and the raw reply is kept in
 * App.locationReturn.
 */
using System;
using System.Device.Location;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using Newtonsoft.Json.Linq;
using System.Windows;
using Microsoft.Phone.Controls;

namespace HuaYin 
{
    class LocationHelper
    {
        /// <summary>
        /// Created with high accuracy in the constructor and reused for every GetPosition call.
        /// </summary>
        private GeoCoordinateWatcher myWatcher;
        private LocationInfo locationInfo;
        private string _message;
        /// <summary>
        /// Holds the latest user-facing error text. Only failure paths set it, so a later success
        /// leaves an earlier error in place.
        /// </summary>
        public string message { get { return _message; } set { _message = value; } }

        public LocationHelper(LocationInfo li)
        {
            locationInfo = li;
            //设置定位方式
            myWatcher = new GeoCoordinateWatcher(GeoPositionAccuracy.High);
            //当定位状态发生变化时触发myWatcher_StatusChanged的监听
            myWatcher.StatusChanged += new EventHandler<GeoPositionStatusChangedEventArgs>(myWatcher_StatusChanged);
        }
        //开始定位操作
        public void GetPosition()
        {
            // Only starts the watcher. No position is available when this returns, because the
            // coordinates are written later in myWatcher_StatusChanged.
            myWatcher.Start();
            Debug.WriteLine("开始获取位置");
        }
        private void myWatcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            // Initializing and any other status not handled below are ignored, and the watcher
            // keeps running until a handled status arrives.
            switch (e.Status)
            {
                // Disabled or NoData: the service is off or has no fix; the watcher is stopped so
                // that the next GetPosition starts it again.
                case GeoPositionStatus.Disabled:
                case GeoPositionStatus.NoData:
                    //如果无权限获得定位服务
                    if (myWatcher.Permission == GeoPositionPermission.Denied)
                    {
                        // A Denied permission is told apart from other failures, so the user sees
                        // that the location service is not enabled rather than broken.
                        App.ErrorMessage = String.Format("定位服务: 未启用");
                        message = "您可能没有启动定位服务";
                    }
                    //无法获得位置
                    else
                    {
                        App.ErrorMessage = String.Format("定位服务: 无");
                        message = "设备的定位服务无法正常使用";
                    }
                    myWatcher.Stop();
                    break;
                case GeoPositionStatus.Ready:
                    // The coordinates are taken once the watcher has a fix, and the watcher is
                    // stopped right after. Only this single reading is stored, so GetCityName
                    // must run after it to use real coordinates.
                    GeoPosition<GeoCoordinate> gp = myWatcher.Position;
                    locationInfo.longitude = gp.Location.Longitude;
                    locationInfo.latitude = gp.Location.Latitude;
                    Debug.WriteLine("经度：" + locationInfo.longitude + "\n纬度：" + locationInfo.latitude);
                    myWatcher.Stop();
                    break;
            }
        }
        /// <summary>
        /// 向服务器发送用于查询城市名称的URI
        /// </summary>
        public void GetCityName()
        {
            try
            {
                // Latitude and longitude are formatted with the invariant culture, so the
                // decimal separator is always a point.
                string url = String.Format(CultureInfo.InvariantCulture, "http://loc.desktop.maps.svc.ovi.com/geocoder/rgc/1.0?lat={0}&long={1}&output=json", locationInfo.latitude, locationInfo.longitude);
                Debug.WriteLine("URI is ready");
                // The request runs asynchronously, so GetCityName returns at once and results
                // appear only when Callback_GetCityName runs. The catch here covers only errors
                // raised while building or starting the request.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = "GET";
                // Asks the service for Chinese place names. GetCityNameEng omits this header and
                // gets the service's default language.
                httpWebRequest.Headers["Accept-Language"] = "zh-CN,zh;q=0.8";
                Debug.WriteLine("request is ready");
                httpWebRequest.BeginGetResponse(new AsyncCallback(Callback_GetCityName), httpWebRequest);
            }
            catch (Exception e)
            {
                App.ErrorMessage = String.Format("获取城市信息创建连接时发生异常: {0} , {1} , {2}", locationInfo.longitude, locationInfo.latitude, e.Message);
                Debug.WriteLine(e.Message);
                message = e.Message;
            }
        }

        public void GetCityNameEng()
        {
            try
            {
                string url = String.Format(CultureInfo.InvariantCulture, "http://loc.desktop.maps.svc.ovi.com/geocoder/rgc/1.0?lat={0}&long={1}&output=json", locationInfo.latitude, locationInfo.longitude);
                Debug.WriteLine("URI is ready(eng): " + url);
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = "GET";
                Debug.WriteLine("request is ready(eng)");
                // Uses the same callback, so the names it returns overwrite the same cityName and
                // district fields.
                httpWebRequest.BeginGetResponse(new AsyncCallback(Callback_GetCityName), httpWebRequest);
            }
            catch (Exception e)
            {
                App.ErrorMessage = String.Format("获取城市信息创建连接(e)时发生异常: {0} , {1} , {2}", locationInfo.longitude, locationInfo.latitude, e.Message);
                Debug.WriteLine(e.Message);
                message = e.Message;
            }
        }

        private void Callback_GetCityName(IAsyncResult result)
        {
            Debug.WriteLine("now is in callback");
            try
            {
                // AsyncState is the request passed to BeginGetResponse. EndGetResponse throws on
                // network or HTTP errors, and the outer catch records them.
                HttpWebRequest httpWebRequest = (HttpWebRequest)result.AsyncState;
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.EndGetResponse(result))
                {
                    using (Stream stream = httpWebResponse.GetResponseStream())
                    {
                        Debug.WriteLine("stream is down");
                        using (StreamReader streamReader = new StreamReader(stream))
                        {
                            string content = streamReader.ReadToEnd();
                            Debug.WriteLine("content is down");
                            //如果返回的内容不为空
                            if (!string.IsNullOrEmpty(content))
                            {
                                // The raw reply is stored before parsing, so it is still available
                                // if parsing then fails.
                                App.locationReturn = content;
                                Debug.WriteLine(content); 
                                JObject jObject = JObject.Parse(content);
                                // A reply without resultCode, or with an empty places list, makes
                                // a member access on null throw, which lands in the catch below.
                                if (jObject["resultCode"].ToString().Equals("OK"))
                                {
                                    Debug.WriteLine("json is ok");
                                    // Only the first place is used.
                                    JToken jToken = jObject["places"].First;
                                    // A missing city becomes a fixed Chinese placeholder name
                                    // rather than null.
                                    if (jToken["address"]["city"] != null)
                                        locationInfo.cityName = jToken["address"]["city"].ToString();
                                    else
                                        locationInfo.cityName = "未知位置";
                                    // A missing district becomes null, not a placeholder, which
                                    // also clears a district left by an earlier lookup.
                                    if (jToken["address"]["district"] != null)
                                        locationInfo.district = jToken["address"]["district"].ToString();
                                    else
                                        locationInfo.district = null;
                                    Debug.WriteLine("city is " + locationInfo.cityName + ", district is " + locationInfo.district);
                                    App.ErrorMessage = String.Format("获取城市信息已经完成");
                                }
                                else
                                {
                                    // The service's own error text becomes message, and cityName
                                    // and district keep their previous values.
                                    message = jObject["resultDescription"].ToString();
                                }
                            }
                            //返回内容为空
                            else
                            {
                                App.locationReturn = string.Empty;
                                App.ErrorMessage = "获取城市信息时返回空";
                                message = "服务器返回错误: 内容为空!";
                            }
                        }
                    }
                }
                Debug.WriteLine("Cityname down");
            }
            catch (Exception e)
            {
                // Every failure in the callback ends here, including JSON parsing errors, and
                // App.ErrorMessage includes the coordinates that were used.
                App.ErrorMessage = String.Format("获取城市信息时发生异常: {0} , {1} , {2}", locationInfo.longitude, locationInfo.latitude, e.Message);
                message = e.Message;
                Debug.WriteLine("Cityname Exception: " + e.Message);
            }
        }
    }
}
