// Part of the stand-in for the Rg.Plugins.Popup package: the side a popup moves in from and out to.
namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Bottom
    }
}
