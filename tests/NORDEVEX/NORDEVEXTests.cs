/*
 * Unit tests for the SCRAM pieces and a few helpers. They cover parsing of comma-separated
 * attribute lists, the text for each SCRAM error code, and a SCRAM client facing a mocked server
 * that breaks the protocol one step at a time. Country code lookup, the password hash generator
 * and argument guard extensions are also tested. The client test stubs ISCRAMServer with
 * NSubstitute and captures the client's first message. It builds each server reply from that
 * message's nonce, so only the one field a case spoils is wrong.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NORDEVEX;
using NORDEVEX.Authentication;
using NSubstitute;
using Xunit;

namespace Tests.NORDEVEX
{
    public class NORDEVEXTests
    {
        [Fact]
        public void SCRAMMessageExtensions_ParseGetAndToString()
        {
            // Each item splits at its first '=', so the value of r keeps its trailing '=' and
            // stays abc=. ToString writes the items back in their original order.
            var extensions = SCRAMMessageExtensions.Parse("r=abc=,s=c2FsdA==,i=4096");

            Assert.Equal("abc=", extensions.Get("r"));
            Assert.Equal("4096", extensions["i"]);
            Assert.Equal(new[] { "r=abc=", "s=c2FsdA==", "i=4096" }, extensions.ToString().Split(','));
            // A missing key throws rather than returning null.
            Assert.Throws<KeyNotFoundException>(() => extensions.Get("e"));
        }

        [Fact]
        public void SCRAMMessageExtensions_RejectsBadInput()
        {
            // A null input, a leading space, an empty item between commas, a two-letter key and a
            // repeated key each throw.
            Assert.Throws<ArgumentNullException>(() => SCRAMMessageExtensions.Parse(null));
            Assert.Throws<ArgumentException>(() => SCRAMMessageExtensions.Parse(" a=1"));
            Assert.Throws<ArgumentException>(() => SCRAMMessageExtensions.Parse("a=1,,b=2"));
            Assert.Throws<ArgumentException>(() => SCRAMMessageExtensions.Parse("ab=1"));
            Assert.Throws<ArgumentException>(() => SCRAMMessageExtensions.Parse("a=1,a=2"));
        }

        [Fact]
        public void SCRAMException_TextPerErrorCode()
        {
            // Every defined code gets its own text and none gets the fallback. An undefined value
            // such as 99 gets a fallback that names the number.
            var texts = Enum.GetValues<SCRAMError>().Select(e => new SCRAMException(e).Message).ToList();

            Assert.Equal("Invalid proof", new SCRAMException(SCRAMError.Invalid_Proof).Message);
            Assert.Equal("Unknown user name", new SCRAMException(SCRAMError.Unknown_User).Message);
            Assert.Equal(texts.Count, texts.Distinct().Count());
            Assert.DoesNotContain(texts, t => t.StartsWith("(Unknown"));
            Assert.Equal("(Unknown SCRAMError: 99)", new SCRAMException((SCRAMError)99).Message);
        }

        [Fact]
        public void SCRAMClient_RejectsAServerThatBreaksTheProtocol()
        {
            // The client is built with 4096 iterations. A server asking for 2048 is refused, while
            // 4096 gets past this check in the later cases.
            var client = new SCRAMClient(new RFC2898PasswordGenerator(), "SCRAM-SHA-256", 4096);
            var server = Substitute.For<ISCRAMServer>();
            string clientFirst = null;
            // Builds a server-first message from the nonce after ,r= in the captured client
            // message, followed by a tail. Each tail starts with x, so the server nonce extends
            // the client's, and the rest of the tail adds the salt and count.
            Func<string, string> serverFirst = tail => "r=" + clientFirst.Substring(clientFirst.IndexOf(",r=") + 3) + tail;
            // Arg.Do stores each client-first message before the reply is built. It stays active
            // after the later restubbing, so every reply echoes the nonce of the attempt in
            // progress.
            server.AcceptClientFirst(Arg.Do<string>(m => clientFirst = m)).Returns(ci => serverFirst("x,s=c2FsdA==,i=2048"));

            Assert.StartsWith("The server's iteration count (2048)", Assert.Throws<SCRAMException>(() => client.Authenticate(server, "a,b=c", "password")).Message);
            // The user name a,b=c is escaped in the first message, with the comma sent as =2C and
            // the equals sign as =3D. The n,, header shows that no channel binding is used.
            Assert.StartsWith("n,,n=a=2Cb=3Dc,r=", clientFirst);

            server.AcceptClientFirst(Arg.Any<string>()).Returns("r=other,s=c2FsdA==,i=4096");
            // A nonce that does not begin with the client's own nonce is refused.
            Assert.StartsWith("The server's nonce", Assert.Throws<SCRAMException>(() => client.Authenticate(server, "user", "password")).Message);

            server.AcceptClientFirst(Arg.Any<string>()).Returns(ci => serverFirst("x,i=4096"));
            // A reply without the s salt attribute is reported as an encoding error.
            Assert.Equal("Invalid encoding", Assert.Throws<SCRAMException>(() => client.Authenticate(server, "user", "password")).Message);

            server.AcceptClientFirst(Arg.Any<string>()).Returns(ci => serverFirst("x,s=c2FsdA==,i=4096"));
            // With a valid first reply the client sends its final message. A server signature that
            // does not match is then reported as an invalid proof.
            server.AcceptClientFinal(Arg.Any<string>()).Returns("v=c2lnbmF0dXJl");
            Assert.Equal("Invalid proof", Assert.Throws<SCRAMException>(() => client.Authenticate(server, "user", "password")).Message);
            // The final message must start with the channel binding and nonce attributes and carry
            // a proof.
            server.Received().AcceptClientFinal(Arg.Is<string>(m => m.StartsWith("c=biws,r=") && m.Contains(",p=")));

            server.AcceptClientFinal(Arg.Any<string>()).Returns("e=no-such-error");
            // An error value the client does not recognize maps to Other error.
            Assert.Equal("Other error", Assert.Throws<SCRAMException>(() => client.Authenticate(server, "user", "password")).Message);
        }

        [Fact]
        public void CountryISOMap_GetISO3()
        {
            // Lookup ignores the case of the two-letter code and gives null for an unknown one.
            Assert.Equal("GBR", CountryISOMap.GetISO3("gb"));
            Assert.Equal("FRA", CountryISOMap.GetISO3("FR"));
            Assert.Null(CountryISOMap.GetISO3("QQ"));
        }

        [Fact]
        public void RFC2898PasswordGenerator_GivesThePBKDF2Vector()
        {
            var hash = new RFC2898PasswordGenerator().GeneratePassword("password", "salt", 1);

            // The expected 64 hex digits are a 32-byte hash of password and salt at one iteration.
            // A blank password and an iteration count of zero are refused.
            Assert.Equal("120fb6cffcf8b32c43e7225256c4f837a86548c92ccc35480805987cb70be17b", Convert.ToHexString(hash).ToLowerInvariant());
            Assert.Throws<ArgumentException>(() => new RFC2898PasswordGenerator().GeneratePassword(" ", "salt", 1));
            Assert.Throws<ArgumentException>(() => new RFC2898PasswordGenerator().GeneratePassword("password", "salt", 0));
        }

        [Fact]
        public void RFC2898PasswordGenerator_RejectsBadConstructorArguments()
        {
            // The first argument may not be null or blank, minIterations may not be negative or
            // above maxIterations, and a salt size of zero is refused.
            Assert.Throws<ArgumentNullException>(() => new RFC2898PasswordGenerator(null));
            Assert.Throws<ArgumentException>(() => new RFC2898PasswordGenerator("  "));
            Assert.Throws<ArgumentException>(() => new RFC2898PasswordGenerator(minIterations: -1));
            Assert.Throws<ArgumentException>(() => new RFC2898PasswordGenerator(minIterations: 100, maxIterations: 99));
            Assert.Throws<ArgumentException>(() => new RFC2898PasswordGenerator(saltSize: 0));
        }

        [Fact]
        public void Guards()
        {
            string nothing = null;
            // ThrowIfNull puts the given name in ParamName, still throws for a null value when no
            // name is given, and lets a non-null value pass.
            var nullEx = Assert.Throws<ArgumentNullException>(() => nothing.ThrowIfNull("name", "message"));
            Assert.Equal("name", nullEx.ParamName);
            Assert.Throws<ArgumentNullException>(() => nothing.ThrowIfNull(null));
            "x".ThrowIfNull("name");

            // ThrowIf throws only when the predicate holds. 5 > 4 throws with a message starting
            // Argument is invalid, 5 > 5 passes, and a null predicate throws.
            var ex = Assert.Throws<ArgumentException>(() => 5.ThrowIf(i => i > 4, "count"));
            Assert.Equal("count", ex.ParamName);
            Assert.StartsWith("Argument is invalid", ex.Message);
            Assert.Throws<ArgumentNullException>(() => 5.ThrowIf(null, "count"));
            5.ThrowIf(i => i > 5, "count");

            // ThrowOutOfRangeIf follows the same rule but throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => 5.ThrowOutOfRangeIf(i => i > 4, "count"));
            5.ThrowOutOfRangeIf(i => i > 5, "count");
        }
    }
}
