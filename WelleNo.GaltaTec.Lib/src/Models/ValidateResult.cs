using System.Collections.Generic;

namespace WelleNo.GaltaTec.Lib.Models
{
    class ValidateResult
    {
        public bool IsValid { get; }
        public IEnumerable<string> Errors { get; }

        /// <summary>
        /// Errors stays null when no list is passed in, rather than being empty.
        /// </summary>
        public ValidateResult(bool isValid, IEnumerable<string> errors = null)
        {
            IsValid = isValid;
            Errors = errors;
        }
    }
}
