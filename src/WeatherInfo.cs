/*
 * Holds weather readings for one place. Temp stores Kelvin and converts to rounded Celsius on each
 * read. GetWeatherType maps the numeric weatherId to an English category by its hundreds digit,
 * with 800 treated as Clear. The other values are plain properties that are stored and returned
 * unchanged.
 */
using System;
using System.Collections.Generic;

namespace HuaYin
{
    public class WeatherInfo
    {
        /// <summary>
        /// Stores the raw Kelvin value as set; the getter converts on every read, so a value set
        /// and read back does not match.
        /// </summary>
        private double? _temp;
        public double? Temp
        {
            get
            {
                return ConvertKelvinToCelsius(_temp);
            }
            set
            {
                _temp = value;
            }
        }

        //湿度
        public double? humidity { set; get; }
        //大气压 hPa
        public double? pressure { set; get; }
        public string weather { set; get; }
        public string weatherContent { set; get; }

        //返回天气类型
        public string GetWeatherType
        {
            get { return ConvertWeatherIdToType(); }
        }

        public int? weatherId { set; get; }
        public string weatherIcon { set; get; }




        //将值转换成摄氏度
        private double? ConvertKelvinToCelsius(double? kelvinTemp)
        {
            if (kelvinTemp.HasValue)
                return Math.Round(Convert.ToDouble(kelvinTemp - 273.15), 0);
            else
                return null;
        }

        //将天气id转为样式
        private string ConvertWeatherIdToContent()
        {
            if (weatherId.HasValue)
            {
                return weatherList[Convert.ToInt32(weatherId)];
            }
            else
                return null;
        }

        //将天气id转换为需要的样式
        private string ConvertWeatherIdToType()
        {
            string s;

            //转换天气内容：雨水雪等
            //如果天气id不为空值
            if (weatherId != null)
            {
                // Integer division picks the hundreds group. 501 gives 5, which is Rain, and 741
                // gives 7, which is Fog.
                int idGroup = (int)(weatherId / 100);
                switch (idGroup)
                {
                    // Groups 3 and 5 both map to Rain. Any group not listed, such as 4 or 9, falls
                    // to Other.
                    case 2:
                        s = "Thunderstorm";
                        break;
                    case 3:
                        s = "Rain";
                        break;
                    case 5:
                        s = "Rain";
                        break;
                    case 6:
                        s = "Snow";
                        break;
                    case 7:
                        s = "Fog";
                        break;
                    case 8:
                        s = "Clouds";
                        break;
                    default:
                        s = "Other";
                        break;
                }
                // 800 first lands in group 8 as Clouds and is overridden here. 801 to 899 stay
                // Clouds.
                if (weatherId == 800) s = "Clear";

                return s;
            }
            else
                return null;
        }


        //天气列表
        private Dictionary<int, string> weatherList = new Dictionary<int, string>();
    }
}
