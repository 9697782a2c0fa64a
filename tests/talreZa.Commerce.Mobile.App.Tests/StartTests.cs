/*
 * Checks what a fresh install shows first for different server settings: the logged-out loyalty
 * tabs by default, the Xpress tabs when ordering is on, update prompts, and a push message with an
 * exit confirmation. Each test starts its own server and device process.
 */
using Xunit;

namespace talreZa.Commerce.Mobile.App.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartsOnTheLoyaltyTabsWithTheLoggedOutHome()
        {
            var server = PhoneSession.StartServer();
            using var phone = new PhoneSession(server);
            Assert.Contains("(Are you a New Customer?)", phone.Screen);
            Assert.Contains("(Are you an Existing Customer?)", phone.Screen);
            Assert.Contains("(Loyalty Benefits)", phone.Screen);
            Assert.Contains("TAB Specials", phone.Screen);
            Assert.DoesNotContain("TAB Order", phone.Screen);
        }

        [Fact]
        public void ShowsTheXpressTabsWhenTheServerEnablesOrdering()
        {
            var server = PhoneSession.StartServer(s => s["EnableXpressOrdering"] = true);
            using var phone = new PhoneSession(server);
            Assert.Contains("TAB Order", phone.Screen);
            Assert.Contains("TAB About Us", phone.Screen);
        }

        [Fact]
        public void OffersANewVersionAndOpensTheStoreOrHidesThePrompt()
        {
            // A server version code of 99 makes the app offer an update.
            var server = PhoneSession.StartServer(s => s["AndroidVersionCode"] = 99);
            using var phone = new PhoneSession(server);
            Assert.Contains("New Version Available", phone.Screen);
            Assert.Contains("OPENED market://details?id=com.talreza.commerce.mobile", phone.Do("tap Yes"));
            // The prompt stays after Yes opens the store, and No dismisses it.
            Assert.DoesNotContain("New Version Available", phone.Do("tap No"));
        }

        [Fact]
        public void AForcedUpgradeRefusedClosesTheApp()
        {
            var server = PhoneSession.StartServer(s =>
            {
                s["AndroidVersionCode"] = 99;
                // With ForceAppUpgrade set, refusing the upgrade closes the app instead of
                // dismissing the prompt.
                s["ForceAppUpgrade"] = true;
            });
            using var phone = new PhoneSession(server);
            Assert.Contains("Upgrade Required", phone.Screen);
            Assert.Contains("(app closed)", phone.Do("tap No"));
        }

        [Fact]
        public void ShowsAPushMessageAndAsksBeforeExitingOnBack()
        {
            var server = PhoneSession.StartServer();
            using var phone = new PhoneSession(server);
            // The notify command delivers a push message with the given text.
            Assert.Contains("ALERT Message: Hello", phone.Do("notify Hello"));
            phone.Do("answer OK");
            Assert.Contains("ALERT Exit: Do you really want to exit?", phone.Do("back"));
            // Answering Yes to the exit question closes the app.
            Assert.Contains("(app closed)", phone.Do("answer Yes"));
        }
    }
}
