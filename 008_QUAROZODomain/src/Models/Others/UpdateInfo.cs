/*
 * Plain holder for a version string, info text, mandatory flag and an ignore-versions string.
 */
using System;
using Newtonsoft.Json;
using log4net;

namespace QUAROZO.Domain.Models.Others
{
    public class UpdateInfo
    {
        public string Version { get; set; }
        public string Info { get; set; }
        public bool Mandatory { get; set; }
        public string IgnoreVersions { get; set; }
    }
}
