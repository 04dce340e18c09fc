/*
 * Pins the rules of the app's helpers and models: how text is checked and wrapped, how weather ids
 * map to types and images, how Kelvin becomes Celsius, how place names are shortened, and how
 * settings and files persist. The settings and storage tests reset the shared
 * PhoneStandIn.PhoneDevice before they use it. Test parallelization is turned off for the
 * assembly, so two tests never touch that device at once.
 */
using System;
using System.Threading;
using HuaYin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HuaYin.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// Each "\\n" in these inputs is a literal backslash-n marker, not a newline. Null or blank
        /// gives 0, and an empty line between markers gives 1. Five marked lines give 3, and any
        /// line past ten characters in marked text gives 4. A single unmarked line gives 1 or 2
        /// depending on its length.
        /// </summary>
        [Theory]
        [InlineData(null, 0)]
        [InlineData("   ", 0)]
        [InlineData("到此一游", 1)]
        [InlineData("只有一行时超过十个字会自动换行", 1)]
        [InlineData("第一行超过了十个字的限制啊\\n第二行", 4)]
        [InlineData("一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十一", 2)]
        [InlineData("一\\n二\\n三\\n四\\n五", 3)]
        [InlineData("一\\n二\\n\\n三\\n四", 1)]
        [InlineData("一\\n第二行超过了十个字的限制啊", 4)]
        public void CheckConvertString_codes(string text, int code)
        {
            Assert.Equal(code, Helper.CheckConvertString(text));
        }

        [Fact]
        public void ConvertString_breaks_at_markers_and_counts_lines()
        {
            // The marker becomes a real newline, and the last line also ends with one, so two
            // lines give "一\n二\n".
            Assert.Equal("一\n二\n", Helper.ConvertString("一\\n二", out int lines));
            Assert.Equal(2, lines);
            // Eleven characters wrap into two lines while ten stay on one, so ten is the widest
            // line.
            Helper.ConvertString("一二三四五六七八九十一", out lines);
            Assert.Equal(2, lines);
            Helper.ConvertString("一二三四五六七八九十", out lines);
            Assert.Equal(1, lines);
            // A whitespace-only input returns null with a line count of zero.
            Assert.Null(Helper.ConvertString(" ", out lines));
            Assert.Equal(0, lines);
        }

        [Theory]
        [InlineData(211, "/Images/weatherLarge/Thunderstorm.png")]
        [InlineData(501, "/Images/weatherLarge/rain.png")]
        [InlineData(601, "/Images/weatherLarge/snow.png")]
        [InlineData(900, "/Images/weatherUnknown.png")]
        public void GetWeatherLarge_by_type(int id, string uri)
        {
            // Only weatherId is set, so the image path depends on the id alone; 900 falls back to
            // the unknown image.
            Assert.Equal(uri, Helper.GetWeatherLarge(new WeatherInfo { weatherId = id }));
        }
    }

    public class LocationInfoTests
    {
        /// <summary>
        /// Builds a location with just the two name fields that the name properties read.
        /// </summary>
        static LocationInfo Place(string city, string district) { return new LocationInfo { cityName = city, district = district }; }

        [Fact]
        public void Chinese_names()
        {
            // A district ending in 区 is dropped, leaving the city without its 市 suffix. A 市 or 县
            // district loses its suffix and is joined to the city with "·". A five-character
            // district is kept whole, an eight-character one stands alone, and a null city gives
            // null.
            Assert.Equal("北京", Place("北京市", "朝阳区").GetFullLocationName);
            Assert.Equal("苏州·昆山", Place("苏州市", "昆山市").GetFullLocationName);
            Assert.Equal("苏州·吴江", Place("苏州市", "吴江县").GetFullLocationName);
            Assert.Equal("苏州·五个字的县", Place("苏州市", "五个字的县").GetFullLocationName);
            Assert.Equal("延边朝鲜族自治州", Place("吉林市", "延边朝鲜族自治州").GetFullLocationName);
            Assert.Equal("苏州", Place("苏州市", null).GetFullLocationName);
            Assert.Null(Place(null, "昆山市").GetFullLocationName);
        }

        [Fact]
        public void Minimum_names()
        {
            // The minimum name is the shortened district when one is kept, otherwise the shortened
            // city.
            Assert.Equal("北京", Place("北京市", "朝阳区").GetMinimumLocation);
            Assert.Equal("昆山", Place("苏州市", "昆山市").GetMinimumLocation);
            Assert.Equal("五个字的县", Place("苏州市", "五个字的县").GetMinimumLocation);
        }

        [Fact]
        public void English_names()
        {
            // The exact "district ,city" spacing is pinned. A District suffix drops the district,
            // County is stripped from a short name, and a long County name stands alone.
            Assert.Equal("Beijing", Place("Beijing", "Chaoyang District").GetFullLocationNameWithEng);
            Assert.Equal("Wujiang ,Suzhou", Place("Suzhou", "Wujiang County").GetFullLocationNameWithEng);
            Assert.Equal("Kunshan ,Suzhou", Place("Suzhou", "Kunshan").GetFullLocationNameWithEng);
            Assert.Equal("Shuangliujiang County", Place("Chengdu", "Shuangliujiang County").GetFullLocationNameWithEng);
        }
    }

    public class WeatherInfoTests
    {
        [Fact]
        public void Kelvin_to_rounded_Celsius()
        {
            // Temp is set in Kelvin and read back as rounded Celsius: 300.15 − 273.15 = 27 and
            // 272.15 − 273.15 = −1; when never set it stays null.
            Assert.Equal(27, new WeatherInfo { Temp = 300.15 }.Temp);
            Assert.Equal(-1, new WeatherInfo { Temp = 272.15 }.Temp);
            Assert.Null(new WeatherInfo().Temp);
        }

        [Theory]
        [InlineData(201, "Thunderstorm")]
        [InlineData(301, "Rain")]
        [InlineData(500, "Rain")]
        [InlineData(600, "Snow")]
        [InlineData(701, "Fog")]
        [InlineData(800, "Clear")]
        [InlineData(801, "Clouds")]
        [InlineData(100, "Other")]
        public void Weather_id_to_type(int id, string type)
        {
            // Each id maps to a type by its range; 301 counts as Rain, and 100, below the
            // thunderstorm range, gives Other.
            Assert.Equal(type, new WeatherInfo { weatherId = id }.GetWeatherType);
        }
    }

    public class AppSettingsTests
    {
        [Fact]
        public void Defaults_then_values_kept_across_a_new_launch()
        {
            // Reset(true) puts the device in the state where the defaults must appear.
            PhoneStandIn.PhoneDevice.Reset(true);
            var settings = new AppSettings();
            Assert.True(settings.RunCameraEverySettings);
            Assert.False(settings.UseEnglishWeatherAndLocationMarkSettings);
            Assert.Equal("", settings.ErrorMessageSettings);

            settings.RunCameraEverySettings = false;
            settings.locationReturnSettings = "{\"resultCode\":\"OK\"}";
            // Reset(false) begins a new launch without clearing, so a second AppSettings must read
            // the values written above.
            PhoneStandIn.PhoneDevice.Reset(false);

            var again = new AppSettings();
            Assert.False(again.RunCameraEverySettings);
            Assert.Equal("{\"resultCode\":\"OK\"}", again.locationReturnSettings);
        }
    }

    public class IsolatedHelperTests
    {
        [Fact]
        public void Files_in_the_store()
        {
            PhoneStandIn.PhoneDevice.Reset(true);
            Assert.Null(IsolatedHelper.ReadStringFromFile("note"));
            IsolatedHelper.SaveStringToFile("note", "a longer first text");
            // Saving a shorter text over a longer one must read back exactly, so a save replaces
            // the whole content and leaves no tail.
            IsolatedHelper.SaveStringToFile("note", "short");
            Assert.Equal("short", IsolatedHelper.ReadStringFromFile("note"));

            Assert.True(IsolatedHelper.CreateFileToIsolated("0"));
            // Creating a file that already exists returns false instead of replacing it.
            Assert.False(IsolatedHelper.CreateFileToIsolated("0"));
            Assert.True(IsolatedHelper.HaveFile("0"));
            IsolatedHelper.DeleteFile("0");
            // Deleting a file that is already gone must not throw.
            IsolatedHelper.DeleteFile("0");
            Assert.False(IsolatedHelper.HaveFile("0"));
            // Reading a photo that is not stored gives null.
            Assert.Null(IsolatedHelper.GetPhotoFromIsolated("0"));
        }
    }
}
