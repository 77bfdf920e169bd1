/*
 * Deserialization target for one test's section of the A/B configuration JSON; the assignment code
 * reads isOpen, platforms and ab_config.
 */
using System.Collections.Generic;

namespace ABTestManager
{
    public class ABTestModel
    {
        public string isOpen { get; set; }
        public List<string> roleArray { get; set; }
        /// <summary>
        /// Each entry maps one role name to its weight as a decimal string, for example "0.3".
        /// </summary>
        public List<Dictionary<string, string>> ab_config { get; set; }

        public string[] platforms { get; set; }

        public string orginUrl { get; set; }

        public string keywordId { get; set; }

        public string downExeName { get; set; }

        public string keywordid { get; set; }

        public string groupid { get; set; }

        public string planid { get; set; }

        public string creativeid { get; set; }

        public string qhclickid { get; set; }
        public string pageVersion { get; set; }
    }
   
}
