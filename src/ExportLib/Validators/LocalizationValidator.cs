/*
 * Rejects a value whose string form contains any character from a fixed set, which holds one
 * character; a null value throws when ToString is called.
 */
using System;
using System.Collections.Generic;

namespace ExportLib.Validators
{
    public class LocalizationValidator : IValidatior
    {
        private HashSet<char> _notValidSymbols;

        public bool IsValid(object value)
        {
            var _symbols = new HashSet<char>(value.ToString());
            return !_symbols.Overlaps(_notValidSymbols);
        }

        public LocalizationValidator()
        {
            _notValidSymbols = new HashSet<char>
            {
                'ª',
            };
        }
    }

}
