// Stands in for nothing in the framework: clears the framework stand-ins' statics (Engine.Reset calls it).
internal static class FrameworkStandIn
{
    internal static void Reset()
    {
        BasePageManager.loadedSprite.Clear();
        BasePageManager.loadedTexture2D.Clear();
        BasePageManager.sharedData.Clear();
        Loading.current = null;
        PluginManager.ResetStatic();
        AudioManager.ResetStatic();
        ModuleManager.ResetStatic();
        Messenger.ResetStatic();
        FrameworkRunner.ResetStatic();
        UGUIDrag.s_dragging = null;
    }
}
