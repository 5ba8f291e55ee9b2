/*
 * Holds multi-channel sample data: a list of Channel objects, each with its own sample array,
 * range, sample rate and a flag for whether it carries real data. Operations on the whole set act
 * across the list: SubRawData copies the same window out of every channel into a new BDRawData,
 * AddEmptyChannles appends zero-filled channels shaped like the first one, and RemoveEmptyChannels
 * drops every channel whose flag is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BasicData
{
    public class BDRawData
    {
        public class Channel
        {
            private bool m_ContainsData;
            private double m_Samplerate;
            private double[] m_RawData;
            private double m_Range;

            /// <summary>
            /// Can only be set through the four-argument constructor; the other constructors leave
            /// it false.
            /// </summary>
            public bool ContainsData
            {
                get
                {
                    return m_ContainsData;
                }
            }
            public double[] RawData
            {
                get
                {
                    return m_RawData;
                }
                set
                {
                    m_RawData = value;
                }
            }
            /// <summary>
            /// Throws if RawData was never set, as the zero- and one-argument constructors leave it
            /// null.
            /// </summary>
            public int Samples
            {
                get
                {
                    return m_RawData.Length;
                }
            }
            public double Range
            {
                get
                {
                    return m_Range;
                }
                set
                {
                    m_Range = value;
                }
            }
            public double SampleRate
            {
                get
                {
                    return m_Samplerate;
                }
                set
                {
                    m_Samplerate = value;
                }
            }

            public Channel()
            { 
            }

            public Channel(double sampleRate)
            {
                m_Samplerate = sampleRate;
            }

            public Channel(bool containsData, double range, double sampleRate, double[] rawData)
            {
                m_ContainsData = containsData;
                m_Range = range;
                m_Samplerate = sampleRate;
                m_RawData = rawData;
            }

            /// <summary>
            /// Builds a new array instead of changing the old one in place, so an array read
            /// earlier from RawData keeps its old values.
            /// </summary>
            public void MultiplyBy(double Factor)
            {
                m_RawData = (from value in m_RawData select value * Factor).ToArray();
            }

            /// <summary>
            /// Works like MultiplyBy: AddTo(2) turns {1, 3} into {3, 5}.
            /// </summary>
            public void AddTo(double Addend)
            {
                m_RawData = (from value in m_RawData select value + Addend).ToArray();
            }
        }

        private List<Channel> m_Channels;
        private int m_NumberOfChannels;

        public int NumberOfChannels
        {
            get
            {
                return (m_Channels.Count);
            }

        }

        /// <summary>
        /// Returns the live list, so callers that add or remove through it change this object.
        /// </summary>
        public List<Channel> Channels
        {
            get
            {
                return m_Channels;
            }
        }

        public BDRawData()
        {
            m_Channels = new List<Channel>();
        }

        public void AddChannel(Channel Channel)
        {
            m_Channels.Add(Channel);
        }

        /// <summary>
        /// Each new channel copies Range, SampleRate and sample count from channel 0 and is flagged
        /// as holding no data, so RemoveEmptyChannels drops it again. At least one channel must
        /// exist, otherwise reading channel 0 throws; a number of zero or less adds nothing.
        /// </summary>
        public void AddEmptyChannles(int number)
        {
            if (m_Channels == null) throw new InvalidOperationException("m_Channels is null.");

            for (int channelIndex = 0; channelIndex < number; channelIndex++)
            {
                m_Channels.Add(new Channel(false, m_Channels[0].Range, m_Channels[0].SampleRate, Enumerable.Repeat(0.0d, m_Channels[0].Samples).ToArray()));
            }
        }

        /// <summary>
        /// Copies samples startIndex to startIndex + length - 1 of each channel into fresh arrays,
        /// keeping flag, range and rate; (100, 50) takes samples 100 to 149. Array.Copy throws if
        /// that window runs past a channel's end, and a set with no channels gives an empty
        /// BDRawData.
        /// </summary>
        public BDRawData SubRawData(int startIndex, int length)
        {
            if (m_Channels == null) throw new InvalidOperationException("m_Channels is null.");
            BDRawData value = new BDRawData();

            for (int channelIndex = 0; channelIndex < this.Channels.Count; channelIndex++)
            {
                Channel chan = this.Channels[channelIndex];
                double[] chanValues = new double[length];
                Array.Copy(chan.RawData, startIndex, chanValues, 0, length);
                value.AddChannel(new Channel(chan.ContainsData, chan.Range, chan.SampleRate, chanValues));
            }
            return value;
        }

        public BDRawData SubRawData(int length)
        {
            return SubRawData(0, length);
        }

        public void RemoveEmptyChannels()
        {
            m_Channels.RemoveAll(channel => !channel.ContainsData);
        }
    }
}
