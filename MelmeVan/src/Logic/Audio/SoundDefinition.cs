/*
 * Identifiers for music tracks and sound effects; TipME passes OpenTip and CloseTip to the audio
 * manager's PlaySound.
 */
namespace MelmeVan.Logic.Audio
{
    public enum ScoreDefinition { Menu, Stage1, Hall2, EndLevel }
    public enum SoundDefinition { Jump, Land, Die, Stept, Snore, Cricket, Birds, Miau, Miau2, Miau3, CatPurr, Waterfall, Pause, OpenTip, OpenAudioTool, CloseAudioTool, ChangeFrecuency, CloseTip , Ring, HappyBaby, MenuSwitch, MenuOk, MenuBack, Wind, Bee, Rocks, Frog, FrogSand, Slap, DeviceTaken, DeviceShow, Earthquake}
}
