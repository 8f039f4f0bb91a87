/*
 * Carries a video frame fetched from a camera.
 */
using Redux;
using System.Windows.Media.Imaging;

namespace RoleSettingApp.Actions;

public class ImageFetchedAction : IAction
{
    public string MacAddress { get; set; } = string.Empty;

    public BitmapImage? Image { get; set; }
}
