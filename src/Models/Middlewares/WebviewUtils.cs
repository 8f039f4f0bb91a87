/*
 * The encoding of camera passwords between the program and the EdgeBox: a number of random
 * digits, a ':' and then the text; decoding takes what follows the first ':'.
 */
namespace RoleSettingApp.Models.Middlewares
{
    public static class WebviewUtils
    {
        public static string EncryptStringByRandomNum(string text, int randomLength)
        {
            var digits = new char[randomLength];
            for (var i = 0; i < randomLength; i++)
            {
                digits[i] = (char)('0' + Random.Shared.Next(10));
            }
            return new string(digits) + ":" + text;
        }

        public static string DecryptStringByRandomNum(string text)
        {
            var index = text.IndexOf(':');
            return index < 0 ? text : text[(index + 1)..];
        }
    }
}
