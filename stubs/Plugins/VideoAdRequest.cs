// Stand-in for the video ads plug-in (not available here): no ad is ever available.
public static class VideoAdRequest
{
    public enum VideoAdVariant
    {
        UNLOCK_LEVEL
    }

    public static bool IsVideoAdAvailable(VideoAdVariant variant)
    {
        return false;
    }
}
