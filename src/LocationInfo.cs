/*
 * Holds a geocoded place (coordinates, city and district) and builds display text from the city
 * and district. Private helpers standardize names by stripping a trailing 市 or 县, or a trailing "
 * County" in English. The three Get properties choose between the city alone, the district alone,
 * and a combined city and district form. They decide by checking for an urban district and by
 * length limits. Each of them returns null when cityName is null or empty.
 */
using System;

namespace HuaYin
{
    /// <summary>
    /// 位置信息类
    /// </summary>
    public class LocationInfo
    {

        public double? longitude { set; get; }
        public double? latitude { set; get; }
        public string cityName { set; get; }
        public string district { set; get; }

        //返回 cityName ，市城区名
        public string StandarCityName
        {
            get { return ToStandarCityName(); }
        }

        //返回  区县名
        public string StandarDistrict
        {
            get { return StandarDistrictdName(); }
        }

        //返回  District County 地区名
        public string StandarDistrictEng
        {
            get { return StandarDistrictdNameWithEng(); }
        }

        //返回应当显示在用于返回组合城市区县
        public string GetFullLocationName
        {
            get
            {
                //如果城市名不为空
                if (!string.IsNullOrEmpty(cityName))
                {
                    //如果区县名不为空
                    if (!string.IsNullOrEmpty(district))
                    {

                        //如果最后一位为“区”，即直辖市区，则返回城市名
                        //否则组合名超过9个字返回区县名
                        //区县名超过4个字返回组合名
                        //否则使用城市名和标准区县名，输出
                        if (district[district.Length - 1].Equals('区'))
                        {
                            return this.StandarCityName;
                        }
                        else
                        {
                            // The combined form joins the standardized city with the raw district.
                            // For example, "苏州市" with "张家港市" gives "苏州·张家港市", which is 7
                            // characters.
                            string fullname = string.Format("{0}·{1}", StandarCityName, district);
                            // A combined name over 9 characters is dropped for the raw district
                            // alone.
                            if (fullname.Length > 9)
                            {
                                return district;
                            }
                            else
                            {
                                // A district longer than 4 characters keeps its suffix in the
                                // combined form. A shorter one is standardized, so "张家港市" ends as
                                // "苏州·张家港".
                                if (district.Length > 4)
                                {
                                    return fullname;
                                }
                                else
                                return string.Format("{0}·{1}", StandarCityName, StandarDistrict);
                            }
                        }
                    }
                    else
                        return this.StandarCityName;
                }
                else
                    return null;
            }
        }
        //返回应当显示在用于返回组合城市区县
        public string GetFullLocationNameWithEng
        {
            get
            {
                //如果城市名不为空
                if (!string.IsNullOrEmpty(cityName))
                {
                    //如果区县名不为空
                    if (!string.IsNullOrEmpty(district))
                    {

                        //如果为直辖市区，返回城市名
                        if (!(district.IndexOf("District") == -1))
                        {
                            return cityName;
                        }
                        else
                        {
                            //将组合名赋值为 fullName
                            string fullName = string.Format("{0} ,{1}", StandarDistrictEng, cityName);
                            // Over 20 characters returns the raw district, which still includes
                            // any " County" suffix.
                            if (fullName.Length > 20)
                            {
                                return  district ;
                            }
                            else
                            {
                                return fullName;
                            }
                        }
                    }
                    else
                        return cityName;
                }
                else
                    return null;
            }
        }
        //返回最精简的显示文字
        public string GetMinimumLocation
        {
            get
            {
                //如果城市名不为空
                if (!string.IsNullOrEmpty(cityName))
                {
                    //如果区县名不为空
                    if (!string.IsNullOrEmpty(district))
                    {
                        //如果为直辖市区，返回城市名
                        if (district[district.Length - 1].Equals('区'))
                        {
                            return this.StandarCityName;
                        }
                        else
                        {
                            // A district over 4 characters is kept raw. A shorter one is
                            // standardized, so "昆山市" becomes "昆山".
                            if (district.Length > 4)
                            {
                                return district;
                            }
                            else
                            {
                                return StandarDistrict;
                            }
                        }
                    }
                    else
                        return this.StandarCityName;
                }
                else
                    return null;
            }
        }

        //标准化城市名
        private string ToStandarCityName()
        {
            if (!string.IsNullOrEmpty(cityName))
            {
                // IndexOf finds the first 市, so the suffix is cut only when that first occurrence
                // is the last character. "苏州市" has it at index 2, which equals Length - 1, giving
                // "苏州".
                if (cityName.IndexOf("市") == cityName.Length - 1)
                    return cityName.Substring(0, cityName.Length - 1);
                else
                    return cityName;
            }
            else
                return null;
        }

        //标准化区县名
        private string StandarDistrictdName()
        {
            if (!string.IsNullOrEmpty(district))
            {
                // The same first-occurrence test, applied to both 市 and 县. For example, "吴江县"
                // becomes "吴江".
                if (district.IndexOf("市") == district.Length - 1 || district.IndexOf("县") == district.Length - 1)
                {
                    return district.Substring(0, district.Length - 1);
                }
                else
                    return district;
            }
            else
                return null;
        }
        //去掉英文区县名末尾的 County
        private string StandarDistrictdNameWithEng()
        {
            if (!string.IsNullOrEmpty(district))
            {
                // 7 is the length of " County", so only a name that ends with it is cut; "Wujiang
                // County" gives "Wujiang".
                if (district.EndsWith(" County"))
                {
                    return district.Substring(0, district.Length - 7);
                }
                else
                return district;
            }
            else
                return null;
        }
    }
}
