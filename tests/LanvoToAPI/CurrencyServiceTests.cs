/*
 * Checks that CurrencyService loads the currency list once, from the client or through a given
 * object cache, answers lookups from that list, and loads again after a failed load. IClient and
 * the cache are NSubstitute fakes, so their call counts show how often loading happens.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LanvoTo.API;
using NSubstitute;
using Xunit;

namespace Tests.LanvoToAPI
{
    public class CurrencyServiceTests
    {
        static CurrencyCollection Currencies()
        {
            var currencies = new CurrencyCollection();
            currencies.AddRange(new[] { "USD", "EUR", "GBP" }.Select(id => new Currency { ID = id }));
            return currencies;
        }

        [Fact]
        public async Task LooksUpCurrenciesLoadedOnce()
        {
            var client = Substitute.For<IClient>();
            client.GetCurrencies().Returns(Task.FromResult(Currencies()));
            var service = new CurrencyService(client);

            Assert.Equal(new[] { "USD", "EUR", "GBP" }, (await service.GetCurrencies()).Select(c => c.ID));
            // Unknown IDs are left out, and the result follows the order asked for, GBP then USD,
            // not the list's order of USD, EUR, GBP.
            Assert.Equal(new[] { "GBP", "USD" }, (await service.GetCurrencies(new[] { "GBP", "XXX", "USD" })).Select(c => c.ID));
            Assert.Equal("EUR", (await service.GetCurrency("EUR")).ID);
            Assert.Null(await service.GetCurrency("XXX"));
            // The key comparer is the default one, so IDs are matched case-sensitively.
            Assert.Null(await service.GetCurrency("usd"));
            // Five lookups above made one call to the client, so the list is kept after the first
            // load.
            await client.Received(1).GetCurrencies();
        }

        [Fact]
        public async Task AFailedLoad_IsLoadedAgain()
        {
            var client = Substitute.For<IClient>();
            // The first call fails and the second gives the list, so a failure must not be kept as
            // the result.
            client.GetCurrencies().Returns(Task.FromException<CurrencyCollection>(new HttpRequestException()), Task.FromResult(Currencies()));
            var service = new CurrencyService(client);

            await Assert.ThrowsAsync<HttpRequestException>(() => service.GetCurrency("EUR"));
            Assert.Equal("EUR", (await service.GetCurrency("EUR")).ID);
        }

        [Fact]
        public async Task LoadsThroughTheCacheWhereOneIsGiven()
        {
            var client = Substitute.For<IClient>();
            var cache = Substitute.For<IWebServiceObjectCache>();
            cache.GetObject(Arg.Any<Func<IClient, Task<CurrencyCollection>>>()).Returns(Task.FromResult(Currencies()));
            var service = new CurrencyService(client, cache);

            Assert.Equal(3, (await service.GetUnderlyingCollection()).Count);
            Assert.Equal("GBP", (await service.GetCurrency("GBP")).ID);
            await cache.Received(1).GetObject(Arg.Any<Func<IClient, Task<CurrencyCollection>>>());
            // With a cache given, the client is never asked directly.
            await client.DidNotReceive().GetCurrencies();
        }
    }
}
