/*
 * Display and rendering preferences: the fullscreen display and size, a windowed size defaulting
 * to 1280x720, and toggles for post-processing and particles.
 */
namespace Throng
{
    public class GraphicsSettings
    {
        public bool IsFullscreen;
        public int FullscreenDisplayId;
        public int FullscreenWidth = 0;
        public int FullscreenHeight = 0;
        public bool FullscreenUseDisplaySize = true;

        public int WindowedWidth = 1280;
        public int WindowedHeight = 720;

        public bool EnablePostProcessing = true;
        public bool EnableParticles = true;
    }
}
