/*
 * Contract for stepping a volume up or down and reading its current level.
 */
namespace Codex.Types
{
    public interface IVolumeControl
    {
        void IncrementVolume();
        void DecrementVolume();
        float GetVolumeLevel();
    }
}
