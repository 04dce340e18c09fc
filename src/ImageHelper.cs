/*
 * Declares an internal class whose only member is an empty parameterless constructor.
 */
using System.IO.IsolatedStorage;

namespace HuaYin
{
	internal class ImageHelper
	{    
        public ImageHelper()
		{
		}
	}
}
