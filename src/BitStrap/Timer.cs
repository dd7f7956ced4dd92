using System;
using UnityEngine;

namespace BitStrap
{
    /// <summary>
    /// A simple timer.
    /// </summary>
    public struct Timer
    {
        #region Public Methods

        public bool isRunning;
        public float elapsedTime;

        /// <summary>
        /// Gets progress for a given <paramref name="duration" />.
        /// </summary>
        /// <param name="duration">
        /// A duration <see cref="Timer"/> struct.
        /// <para>If <paramref name="duration"/> is equals or lower than 0.0f, returns 1.0f.</para>
        /// </param>
        /// <returns>Value between 0.0f and 1.0f.</returns>
        public float GetProgress(Duration duration)
        {
            // A Duration built through its constructor is at least Mathf.Epsilon long, so this
            // division has a nonzero divisor.
            return Mathf.Clamp01(elapsedTime / duration.length);
        }

        /// <summary>
        /// Update the current timer with <see cref="Time.deltaTime"/>.
        /// </summary>
        /// <param name="duration">The duration of this timer.</param>
        /// <returns>The current <see cref="Latency"/> of the timer.</returns>
        public Latency Update(Duration duration)
        {
            // Uses scaled Time.deltaTime, so setting Time.timeScale to 0 freezes the timer.
            return Update(duration, Time.deltaTime);
        }

        /// <summary>
        /// Ignores isRunning and never stops the timer. Only Update notices that elapsedTime passed
        /// the duration.
        /// </summary>
        public void AddProgress(float value)
        {
            elapsedTime += value;
        }
        
        /// <summary>
        /// Update the current timer with <paramref name="deltaTime" />.
        /// </summary>
        /// <param name="duration">The duration of this timer.</param>
        /// <param name="deltaTime">The amount of time elapsed.</param>
        /// <returns>The current <see cref="Latency"/> of the timer.</returns>
        public Latency Update(Duration duration, float deltaTime)
        {
            if (!isRunning)
            {
                // -1 marks "not running" and converts to false.
                return new Latency(-1.0f);
            }

            elapsedTime += deltaTime;
            // delta is the overshoot past the duration. Example: length 2, elapsed 1.9, deltaTime
            // 0.3 gives delta 0.2. The timer stops and returns a true Latency; the next Update
            // returns -1.
            var delta = elapsedTime - duration.length;
            // Reaching the duration exactly (delta 0) counts as expired.
            isRunning = delta < 0.0f;
            return new Latency(delta);
        }

        /// <summary>
        /// Stops the timer.
        /// </summary>
        public void Stop()
        {
            isRunning = false;
        }

        /// <summary>
        /// Starts or restarts the timer.
        /// </summary>
        public void Start()
        {
            elapsedTime = 0.0f;
            isRunning = true;
        }

        /// <summary>
        /// Starts or restarts the timer with a given <see cref="Latency"/>.
        /// </summary>
        public void StartAt(Latency latency)
        {
            // Restarting from the previous Latency carries the overshoot into the next cycle, so a
            // repeating timer does not drift.
            elapsedTime = latency.length;
            isRunning = true;
        }

        #endregion

        #region Data Structures

        /// <summary>
        /// A simple struct that defines a duration in seconds.
        /// </summary>
        [Serializable]
        public struct Duration
        {
            public float length;

            /// <summary>
            /// Initializes a new Duration with the given length.
            /// </summary>
            /// <param name="length">A value indicating the length of this timer, in seconds.</param>
            public Duration(float length)
            {
                // A zero or negative length is raised to Epsilon, so such a timer expires on its
                // first Update.
                this.length = Mathf.Max(length, Mathf.Epsilon);
            }
        }

        /// <summary>
        /// Represents the time it took for a timer to complete, lets you check if a timer just finished and automatically calls the given Action, with the current Latency.
        /// </summary>
        public readonly struct Latency
        {
            /// <summary>
            /// The amount of time elapsed since the timer expired.
            /// <para>A negative value means the timer didn't expire and this <see cref="Latency"/> wasn't logged.</para>
            /// </summary>
            public readonly float length;

            /// <summary>
            /// Checks if the <see cref="length"/> of this instance is positive or not.
            /// </summary>
            /// <param name="self">A <see cref="Latency"/> instance.</param>
            /// <returns></returns>
            public static implicit operator bool(Latency self)
            {
                // Zero counts as expired, matching Update stopping at delta 0.
                return self.length >= 0;
            }

            /// <summary>
            /// Initializes a new Latency with the given latency.
            /// </summary>
            /// <param name="latency">The length of of the elapsed time since the timer expired.</param>
            public Latency(float latency)
            {
                length = latency;
            }

            /// <summary>
            /// Call this instance, if its valid.
            /// </summary>
            /// <param name="onTimer">The Action to invoke if the timer is expired.</param>
            public Latency TryCall(SafeAction onTimer)
            {
                if (length >= 0)
                {
                    onTimer.Call();
                }

                return this;
            }

            #endregion
        }
    }
}
