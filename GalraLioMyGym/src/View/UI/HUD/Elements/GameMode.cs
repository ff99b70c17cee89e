namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    using System;

    /// <summary>
    /// In which gym a HUD element may show: the player's own (Main) or a visited one (Visit).
    /// A flag set, serialized in HudElement.gameModes; the bit values match
    /// Logic.Core.GameMode (MainGame, DemoLevel), so existing masks keep their meaning.
    /// </summary>
    [Flags]
    public enum GameMode
    {
        Main = 1 << 0,
        Visit = 1 << 1,
    }
}
