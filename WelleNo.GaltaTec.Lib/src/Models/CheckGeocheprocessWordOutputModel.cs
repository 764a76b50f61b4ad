/*
 * Carries the values for a Word output of sample processing: the frame name, acceptor, processor
 * and date as text, plus the rows. The class carries a font family attribute.
 */
using PWMIS.DataMap.Entity;
using WelleNo.Document.Attributes.Common;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Utility.Db;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace WelleNo.GaltaTec.Lib.Models
{
    [FontFamilyAttribute("仿宋")]
   public  class CheckGeocheprocessWordOutputModel
    {
        public string FrameName { get; set; }

        public string Acceptor { get; set; }

        public string Processdate { get; set; }

        public string Processor { get; set; }

        public IReadOnlyList<SampleProcessing> Source { get; set; }
    }
}
