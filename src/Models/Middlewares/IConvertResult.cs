/*
 * The result of a pixel-to-pan/tilt conversion: the destinations by point name.
 */
using System.Collections.Generic;

namespace RoleSettingApp.Models.Middlewares;

public interface IConvertResult
{
    bool IsSuccess { get; }

    Dictionary<string, DestinationPixel> PixelList { get; }
}
