// Stand-in for WPF's System.Windows.Media.Imaging.BitmapImage (tests only): a frame kept as the
// encoded bytes read from its stream when initialization ends; it is never decoded here.
using System.IO;

namespace System.Windows.Media.Imaging;

public class BitmapImage : Freezable
{
    public BitmapCacheOption CacheOption { get; set; }

    public Stream? StreamSource { get; set; }

    public byte[] EncodedFrame { get; private set; } = [];

    public void BeginInit()
    {
    }

    public void EndInit()
    {
        if (StreamSource is not null)
        {
            using var copy = new MemoryStream();
            StreamSource.CopyTo(copy);
            EncodedFrame = copy.ToArray();
        }
    }
}
