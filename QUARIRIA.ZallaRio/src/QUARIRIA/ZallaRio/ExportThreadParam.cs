/*
 * Bundles an export request's time range, target folder, export object and camera object so they
 * can be passed as one value.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System;
using System.Management;

namespace QUARIRIA.ZallaRio
{
    public class ExportThreadParam
    {
        public System.DateTime Start = System.DateTime.Now;
        public System.DateTime End = System.DateTime.Now;

        // The folder to save exported images
        public string FolderPath = string.Empty;

        public object objExport;
        public object m_camera;
    }
}
