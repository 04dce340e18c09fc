/*
 * Displays the error message and the location and weather replies held on App, read once when the
 * page is built.
 */
using Microsoft.Phone.Controls;

namespace HuaYin
{
    public partial class RecordShow : PhoneApplicationPage
    {
        public RecordShow()
        {
            InitializeComponent();

            // App 在未捕获异常时保存这些记录，下次启动时读回
            txbErrorMessage.Text = App.ErrorMessage;
            txbLocationReturn.Text = App.locationReturn;
            txbWeatherReturn.Text = App.weatherReturn;
        }
    }
}
