using System;

namespace TpeStarter
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Each run starts the engine when none runs and stops it when one does.
            if (EngineManager.CheckAPI())
                EngineManager.ToggleEngine();
        }
    }
}
