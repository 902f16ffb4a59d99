namespace QUARIRIA.ZallaRio
{
    public static class QUARIRIAFensafenWAVEWrapper
    {
        // IDs for the provider types implemented - do not change them as reinstalling the same plugin will have problems.
        // Video transaction source guid - must be permanent
        public readonly static string VideoWrapper = "82876374-1C90-4DB7-861B-BC7CB541DDA2";

        // Guid that identifies our OnDemand camera event provider. This must match the ones from CameraEventProvider.reg
        public readonly static string CameraEventProvider = "508C3C71-9679-45BD-93C0-F3F20254ABA9";

        // Guid that identifies our Server Event provider. This must match the one from ServerEventProvider.reg
        public readonly static string ServerEventProvider = "540D6B7D-C254-4F18-BC23-4AAC312CD114";
    }
}
