/*
 * Holds the video images and the last change type. The copy constructor shares the source's list,
 * and a null source keeps the empty list.
 */
using System.Collections.Generic;

namespace RoleSettingApp.Models.States;

public class VideoState
{
    public List<Video> ImageList { get; set; } = [];
    public ChangeType ChangeType { get; set; }

    public VideoState()
    {
    }

    public VideoState(VideoState? instance)
    {
        if (instance is not null)
        {
            ImageList = instance.ImageList;
            ChangeType = instance.ChangeType;
        }
    }
}
