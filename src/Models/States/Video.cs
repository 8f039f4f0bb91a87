/*
 * Holds one video entry: its MAC address, WPF bitmap, deleted flag and fetch state.
 */
using System.Windows.Media.Imaging;

namespace RoleSettingApp.Models.States;
public class Video
{
    public string? MacAddress { get; set; }
    public BitmapImage? Image { get; set; }
    public bool IsDeleted { get; set; }
    public FetchState State { get; set; }
}
