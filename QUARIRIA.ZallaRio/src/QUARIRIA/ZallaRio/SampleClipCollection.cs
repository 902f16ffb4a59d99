/*
 * Keeps an ordered list of SampleClip objects for the host, either built here by CreateClip or
 * handed in through AddClip.
 */
using System;
using System.Collections.Generic;
using SymCamera;
using SymConfig;

namespace QUARIRIA.ZallaRio
{
    public class SampleClipCollection : SymCamera.IClipCollection
    {
        private List<SampleClip> m_clips;

        public SampleClipCollection()
        {
            m_clips = new List<SampleClip>();
        }

        #region IClipCollection Members

        public void AddClip(IClip pVal)
        {
            // The cast throws for any IClip that is not a SampleClip; a null argument passes the
            // cast and is then skipped by the check.
            SampleClip sample = (SampleClip)pVal;
            if (sample != null)
            {
                m_clips.Add(sample);
            }
        }

        public int ClipCount
        {
            get { return m_clips.Count; }
        }

        public IClip CreateClip(DateTime clipStartDateTime, DateTime clipEndDateTime, string clipUrl, IIPConnectionSettings clipConnection)
        {
            SampleClip clip = new SampleClip(clipStartDateTime, clipEndDateTime, clipUrl, clipConnection);
            // The new clip is already stored here, so also passing it to AddClip would list it
            // twice.
            m_clips.Add(clip);
            return clip;
        }

        public IClip get_Clip(int index)
        {
            return m_clips[index];
        }

        #endregion
    }
}
