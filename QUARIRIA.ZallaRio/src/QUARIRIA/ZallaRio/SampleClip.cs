/*
 * Holds one recorded clip: its start and end times, its URL, the connection settings used to reach
 * it, and an ordered list of file names added one by one. It implements IClip with plain stored
 * values and no checks between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SymCamera;
using SymConfig;

namespace QUARIRIA.ZallaRio
{
    public class SampleClip : IClip
    {
        private DateTime m_startDateTime;
        private DateTime m_endDateTime;
        private string m_url;

        private IIPConnectionSettings m_connection;
        private List<string> m_files = new List<string>();

        public SampleClip()
        {
        }

        public SampleClip(DateTime clipStartDateTime, DateTime clipEndDateTime, string clipUrl, IIPConnectionSettings clipConnection)
        {
            // A null URL is stored as an empty string; the parameterless constructor leaves it
            // null instead.
            if (string.IsNullOrEmpty(clipUrl)) clipUrl = "";
            m_startDateTime = clipStartDateTime;
            m_endDateTime = clipEndDateTime;
            m_url = clipUrl;

            m_connection = clipConnection;
        }

        public void AddFile(string pVal)
        {
            // Files keep the order they are added in, which is the index order get_File uses;
            // duplicates are kept.
            m_files.Add(pVal);
        }

        #region IClip Members

        public IIPConnectionSettings Connection
        {
            get
            {
                return m_connection;
            }
            set { m_connection = value; }
        }

        public DateTime EndDateTime
        {
            get
            {
                return m_endDateTime;
            }
            set { m_endDateTime = value; }
        }

        public int FileCount
        {
            get
            {
                return m_files.Count;
            }
        }

        public DateTime StartDateTime
        {
            get
            {
                return m_startDateTime;
            }
            set { m_startDateTime = value; }
        }

        public string Url
        {
            get
            {
                return m_url;
            }
            set
            {
                m_url = value;
            }
        }

        #endregion

        #region IClip Members


        public string get_File(int index)
        {
            // Any index at or past the end yields an empty string instead of throwing: with two
            // files added, get_File(2) returns "".
            if (m_files.Count <= index) return "";
            return m_files[index];
        }

        #endregion
    }
}
