/*
 * Static helpers that choose text and image paths from the current local time, and that check and
 * reformat user text in which a line break is typed as the two characters backslash and n.
 * CheckConvertString and ConvertString split on that same two-character sequence. A string
 * accepted by the first therefore yields, from the second, one real newline per segment plus a
 * line count. GetWeatherLarge reads only the weather type string of the WeatherInfo it is given
 * and, for some types, the clock. Nothing is stored between calls, and every time-based result
 * reads DateTime.Now afresh.
 */
using System;
using System.Text;

namespace HuaYin
{
    public class Helper
    {
        public static string GetDayOfWeekWithChinese()
        {
            // Local time is used. DayOfWeek counts from Sunday as 0, so case 0 maps to Sunday and
            // case 6 to Saturday.
            DateTime date = DateTime.Now;
            switch ((int)date.DayOfWeek)
            {
                case 0: return "星期日";
                case 1: return "星期一";
                case 2: return "星期二";
                case 3: return "星期三";
                case 4: return "星期四";
                case 5: return "星期五";
                case 6: return "星期六";
                default: return "other";
            }
        }


        /// <summary>
        /// 检查传递的字符串是否符合文字的长度和行数要求
        /// </summary>
        /// <param name="str">传递的字符串</param>
        /// <returns>0: 为空; 1: 合法; 2: 总字数超过40; 3: 行数超过4; 4: 某行超过10个字</returns>
        public static int CheckConvertString (string str)
        {            
            // Null, empty or whitespace-only input returns 0 before any other check. The checks
            // then run in order: total length, segment count, segment length. A string that breaks
            // several rules gets the code of the first rule it breaks, so 45 characters in 6
            // segments returns 2, not 3.
            if (!string.IsNullOrWhiteSpace(str))
            {
                // str中存在'\\n'转义字符，将每一行强制换行
                if (str.Length > 40) //总字数不超过40
                {
                    // The 40-character limit applies to the raw string, so each typed separator
                    // (backslash plus n) counts as 2 characters.
                    return 2;
                }
                else
                {          
                    // The verbatim literal is the two characters backslash and n, not a newline
                    // character, so real newlines in str are not split on.
                    string [] separators = new string[] {@"\n"};
                    // RemoveEmptyEntries drops the empty pieces left by leading, trailing or
                    // repeated separators, so they count toward neither the 4-segment limit nor
                    // line length. Input made only of separators gives no segments and returns 1.
                    string[] splitedString = str.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                    if (splitedString.Length > 4)
                    {
                        return 3;
                    }
                    else
                    {
                        for (var i = 0; i < splitedString.Length; i++)
                        {
                            // A single segment wraps within the 40-character limit; once the text
                            // has several lines, every one of them is held to 10 characters.
                            if (splitedString.Length > 1 && splitedString[i].Length > 10)
                            {
                                // Example: eleven characters, a separator, then one more character
                                // gives two segments, the first 11 long, so 4 is returned. The
                                // same eleven characters on their own return 1.
                                return 4;
                            }
                        }
                        // A string passes only if it is 40 characters or fewer, has at most 4
                        // segments, and, when it has more than one, each has at most 10 characters.
                        return 1;
                    }                   
                }
            }
            else
            {
                return 0;
            }
        }
                                        

        /// <summary>
        /// 将写入到TextBox中的文字转化成json可以识别的字符串
        /// </summary>
        /// <param name="str">普通字符串</param>
        /// <param name="lineCount">字符串行数</param>
        /// <returns>转换后的字符串</returns>
        public static string ConvertString(string str, out int lineCount)
        {
            // Null, empty or whitespace-only input returns null with lineCount 0, so callers must
            // handle a null result.
            if (!string.IsNullOrWhiteSpace(str))
            {
                // str中存在'\\n'转义字符，将每一行强制换行
                string[] separators = new string[] {@"\n"};
                // Splits on the same two-character separator as CheckConvertString and drops empty
                // pieces, so repeated separators collapse into a single break.
                string[] splitedString = str.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                var sb = new StringBuilder();
                for (var i = 0; i < splitedString.Length; i++)
                {
                    // The format string is not verbatim, so every segment, including the last, is
                    // followed by a real newline. Input a, separator, b becomes "a", newline, "b",
                    // newline.
                    sb.AppendFormat("{0}\n", splitedString[i]);
                }
                // 如果文本只有一行
                if (splitedString.Length == 1)
				{
                    //字符串的总行数
                    if (splitedString[0].Length / 10 == 0)
                    {
                        // A single segment is counted as wrapping at 10 characters per line, so
                        // fewer than 10 characters fit on 1 line.
                        lineCount = 1;
                    }
                    else if (splitedString[0].Length % 10 != 0)
                    {
                        // A partial last line adds one: 23 characters give 23 / 10 = 2 full lines
                        // plus 1, so 3.
                        lineCount = splitedString[0].Length / 10 +1;
                    }
                    else
                    {
                        // An exact multiple needs no extra line: 20 characters give 2.
                        lineCount = splitedString[0].Length / 10;
                    }
                }
                else
				{
                    // With several segments, each segment is one line. Input that held only
                    // separators has 0 segments, so lineCount is 0 and the returned string is
                    // empty.
                    lineCount = splitedString.Length;
				}
                return sb.ToString();
            }
            else
            {
                lineCount = 0;
                return null;
            }

        }

        /// <summary>
        /// 问候语（应在头图中写文字）以及对应的图片
        /// </summary>
        /// <param name="strHiIconUri">问候语对应的图片</param>
        /// <returns>问候语</returns>
        public static string GetHiIcon(out string strHiIconUri)
        {
            // Only the local hour is used, in bands: 0–4 late-night text with the night image; 5–7
            // morning; 8–10 forenoon text with the afternoon image; 11–13 midday; 14–16 afternoon;
            // 17–19 afternoon text with the dusk image; 20–21 evening text with the night image.
            DateTime date = DateTime.Now;
            switch (date.Hour)
            {
                case 0: strHiIconUri = "/Images/goodNight.png"; return "夜深了";
                case 1: strHiIconUri = "/Images/goodNight.png"; return "夜深了";
                case 2: strHiIconUri = "/Images/goodNight.png"; return "夜深了";
                case 3: strHiIconUri = "/Images/goodNight.png"; return "夜深了";
                case 4: strHiIconUri = "/Images/goodNight.png"; return "夜深了";
                case 5: strHiIconUri = "/Images/goodMorning.png"; return "早安";
                case 6: strHiIconUri = "/Images/goodMorning.png"; return "早安";
                case 7: strHiIconUri = "/Images/goodMorning.png"; return "早安";
                case 8: strHiIconUri = "/Images/goodAfternoon.png"; return "上午好";
                case 9: strHiIconUri = "/Images/goodAfternoon.png"; return "上午好";
                case 10: strHiIconUri = "/Images/goodAfternoon.png"; return "上午好";
                case 11: strHiIconUri = "/Images/goodAfternoon.png"; return "午安";
                case 12: strHiIconUri = "/Images/goodAfternoon.png"; return "午安";
                case 13: strHiIconUri = "/Images/goodAfternoon.png"; return "午安";
                case 14: strHiIconUri = "/Images/goodAfternoon.png"; return "下午好";
                case 15: strHiIconUri = "/Images/goodAfternoon.png"; return "下午好";
                case 16: strHiIconUri = "/Images/goodAfternoon.png"; return "下午好";
                case 17: strHiIconUri = "/Images/goodAfternoon_dusk.png"; return "下午好";
                case 18: strHiIconUri = "/Images/goodAfternoon_dusk.png"; return "下午好";
                case 19: strHiIconUri = "/Images/goodAfternoon_dusk.png"; return "下午好";
                case 20: strHiIconUri = "/Images/goodNight.png"; return "晚上好";
                case 21: strHiIconUri = "/Images/goodNight.png"; return "晚上好";
                // DateTime.Hour runs from 0 to 23, so the default covers 22 and 23.
                default: strHiIconUri = "/Images/goodNight.png";return "晚安";
            }
        }

        /// <summary>
        /// 获取当前天气对应的大图标
        /// </summary>
        /// <param name="wi">天气对象</param>
        /// <returns>图片uri</returns>
        public static string GetWeatherLarge (WeatherInfo wi)
        {
            // The type string is compared case-sensitively against six names. Any other value,
            // including null, falls to default and gets the generic unknown image, which lies
            // outside the weatherLarge folder.
            switch (wi.GetWeatherType)
            {
                case "Thunderstorm":
                    return "/Images/weatherLarge/Thunderstorm.png";
                case "Rain":
                    return "/Images/weatherLarge/rain.png";
                case "Snow":
                    return "/Images/weatherLarge/snow.png";
                case "Fog":
                    // Night is hour 19 or later, or hour 5 or earlier, which is 19:00 to 05:59
                    // local time. Fog, Clouds and Clear each apply this test, taking the _m file
                    // at night and the _s file from 06:00 to 18:59.
                    if (DateTime.Now.Hour >= 19 || DateTime.Now.Hour <= 5)
                    {
                        return "/Images/weatherLarge/fog_m.png";
                    }
                    else
                    {
                        return "/Images/weatherLarge/fog_s.png";
                    }
                case "Clouds":
                    if (DateTime.Now.Hour >= 19 || DateTime.Now.Hour <= 5)
                    {
                        return "/Images/weatherLarge/clouds_m.png";
                    }
                    else
                    {
                        return "/Images/weatherLarge/clouds_s.png";
                    }
                case "Clear":
                    if (DateTime.Now.Hour >= 19 || DateTime.Now.Hour <= 5)
                    {
                        return "/Images/weatherLarge/clear_m.png";
                    }
                    else
                    {
                        return "/Images/weatherLarge/clear_s.png";
                    }
                default:
                    return "/Images/weatherUnknown.png";
            }
            
        }
    }
}
