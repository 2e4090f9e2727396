/*
 * An exception that adds no message, data or members of its own.
 */
using System;

namespace LanvoTo.API
{
    public class CandidateSignInRequiredException : Exception
    {
        public CandidateSignInRequiredException()
            : base()
        {
        }
    }
}
