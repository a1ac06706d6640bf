/*
 * Countdown helper stepped once per physics tick, which writes the remaining time back through a
 * ref.
 */
using UnityEngine;

namespace SpaceBattle
{
    public class Timer
    {
        bool timing;

        public bool Counting(ref float time, float baseTime)
        {
            if (!timing)
            {
                time = baseTime;
                timing = true;
            }

            // Below zero it resets and returns false, so the next call starts a fresh countdown.
            if (time < 0)
            {
                time = baseTime;
                timing = false;
                return false;
            }

            time -= Time.fixedDeltaTime;
            return true;
        }
    }
}
