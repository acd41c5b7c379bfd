/*
 * Combines validators with a logical AND: IsValid returns false at the first validator that
 * rejects and skips the rest, and it returns true when all accept or none were given.
 */
using System.Collections.Generic;

namespace ExportLib.Validators
{
    public class CompositeValidator : IValidatior
    {
        private readonly IEnumerable<IValidatior> _validatiors;

        public CompositeValidator(params IValidatior[] validatiors)
        {
            _validatiors = validatiors;
        }

        public bool IsValid(object value)
        {
            foreach (var validatior in _validatiors)
            {
                if (!validatior.IsValid(value)) return false;
            }

            return true;
        }
    }
}
