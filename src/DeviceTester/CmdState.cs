/*
 * Gives consecutive integer codes from 0 to 10 to named command steps, with Done as the highest
 * value.
 */
namespace Dorvodor.DeviceTester
{
    public enum CmdState : int {
        InternalMode  = 0,
        RunState      = 1,
        AppVersion    = 2,
        BootVersion   = 3,
        ResetBootMode = 4,
        EraseFlash    = 5,
        ProgFlash     = 6,
        VerifyFlash   = 7,
        NormalMode    = 8,
        ResetAppMode  = 9,
        Done          = 10
    }
}
