/*
 * Drives member-centre payments and point exchange on an installed site over HTTP, together with
 * the Alipay gateway process that the Gateway fixture starts. The constructor points the site
 * copy's alipay.config at that process's port, so every gateway top-up redirects to it. Tests then
 * fetch the redirect from the gateway, mark the trade paid through its /pay endpoint and replay
 * the signed query it returns to the site's return and notify pages. Balance reads the member's
 * newest meta_usercapital row after each step, and PaidTopUp bundles the top-up-and-pay sequence
 * that several tests share.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The member centre's points, balance and payments, member content and member administration on an installed site
    /// (package user); the payment gateway is the stand-in stubs/Alipay, named in the site copy's alipay.config.
    /// </summary>
    [Collection("Data")]
    public class MemberPayTests : IClassFixture<InstalledSite>, IClassFixture<MemberPayTests.Gateway>
    {
        private readonly InstalledSite site;
        private readonly Gateway gateway;

        public MemberPayTests(InstalledSite site, Gateway gateway)
        {
            this.site = site;
            this.gateway = gateway;
            // xUnit builds a new instance for every test, so this runs each time. The file is only
            // rewritten while it still holds the default port 18092, which leaves an already
            // rewritten gateway URL alone.
            string config = Path.Combine(site.Site.Root, "configs/alipay.config");
            if (File.ReadAllText(config).Contains(":18092"))
                File.WriteAllText(config, File.ReadAllText(config).Replace("http://127.0.0.1:18092", gateway.Url));
        }

        /// <summary>The Alipay gateway stand-in (stubs/Alipay) built and run with mono on a free port.</summary>
        public sealed class Gateway : StandInProcess
        {
            public readonly string Url;

            /// <summary>
            /// The partner and key go to the process on its command line. Url is built from Port,
            /// which is available here because the base constructor has already run.
            /// </summary>
            public Gateway() : base("Alipay", "--partner partner1 --key alipaykey")
            {
                Url = "http://127.0.0.1:" + Port;
            }

            /// <summary>
            /// A plain request that carries no site cookies. The gateway answers with text that the
            /// tests compare or replay: a trade state, an error code or a signed query.
            /// </summary>
            public string Get(string url)
            {
                using (WebClient client = new WebClient()) return client.DownloadString(url);
            }
        }

        private decimal Balance(string name)
        {
            // The subquery picks the member's highest meta_usercapital Id, so the result is the
            // running balance stored on the latest movement. A null scalar, as before any
            // movement, counts as 0. The name is pasted into the SQL, so it must not contain a
            // quote.
            return Convert.ToDecimal(site.Scalar("select Balance from meta_usercapital where Id = (select max(Id) from meta_usercapital c join meta_users u on u.UserId = c.UserId where u.UserName = '" + name + "')") ?? 0m);
        }

        [Fact]
        public void AMemberTopsUpThroughTheGatewayWhichAnswersUnpaidUntilPaid()
        {
            Browser b = site.Register("payer");
            b.Get("space-app-voucher.aspx");
            // payList 2 selects the gateway. The submit answers with a redirect whose query
            // carries out_trade_no and price.
            b.Submit("payList", "2", "amount", "50", "pay", "pay");
            Assert.StartsWith(gateway.Url + "/gateway.do?", b.Location);
            string trade = Regex.Match(b.Location, "out_trade_no=(\\d+)").Groups[1].Value;
            // Until /pay is called the gateway reports the trade as waiting. Changing price in the
            // query breaks the signature, so the gateway answers ILLEGAL_SIGN.
            Assert.Equal(trade + " WAIT_BUYER_PAY", gateway.Get(b.Location));
            Assert.Equal("ILLEGAL_SIGN", gateway.Get(b.Location.Replace("price=50", "price=1")));
            Assert.Equal(0m, Balance("payer"));

            // /pay marks the trade paid and returns the signed query that the site's return page
            // checks.
            string paid = gateway.Get(gateway.Url + "/pay?out_trade_no=" + trade);
            // A total_fee altered from 50 to 500 fails the site's signature check, so there is no
            // redirect and no credit.
            b.Get("api/alipay_return.aspx?" + paid.Replace("total_fee=50", "total_fee=500"));
            Assert.Null(b.Location);
            Assert.Equal(0m, Balance("payer"));
            // The genuine query credits 50 and redirects back to the voucher page with the trade
            // number.
            b.Get("api/alipay_return.aspx?" + paid);
            Assert.Equal("/member/space-app-voucher.aspx?tradeno=" + trade, b.Location);
            Assert.Equal(50m, Balance("payer"));
            // Replaying the same return leaves the balance at 50. The notify page still
            // acknowledges the same query with success.
            b.Get("api/alipay_return.aspx?" + paid);
            Assert.Equal(50m, Balance("payer"));
            Assert.Equal("success", b.Send("api/alipay_notify.aspx", paid));
        }

        [Fact]
        public void AMemberPaysFromTheBalanceButNotMoreThanIt()
        {
            Browser b = site.Register("spender");
            // Element 1 of PaidTopUp is the signed query; replaying it credits 50 before the
            // balance payments.
            b.Get("api/alipay_return.aspx?" + PaidTopUp(b, 50)[1]);
            Assert.Equal(50m, Balance("spender"));

            b.Get("space-app-voucher.aspx");
            // payList 1 pays from the balance. Asking for 80 against 50 is refused and nothing is
            // debited.
            Assert.Contains("支付失败，余额不足!", b.Submit("payList", "1", "amount", "80", "pay", "pay"));
            Assert.Equal(50m, Balance("spender"));

            // What the balance pays for here is the page's top-up: the debit (Users.Spending), then the 30 it bought.
            b.Get("space-app-voucher.aspx");
            b.Submit("payList", "1", "amount", "30", "pay", "pay");
            Assert.StartsWith("/member/space-app-voucher.aspx?tradeno=", b.Location);
            // The debit row (BusinesType 1, amount 30) shows 50 falling to 20. The newer row, the
            // 30 that the payment bought, brings the latest balance back to 50.
            Assert.Equal(20m, Convert.ToDecimal(site.Scalar("select c.Balance from meta_usercapital c join meta_users u on u.UserId = c.UserId where u.UserName = 'spender' and c.BusinesType = 1 and c.Amount = 30")));
            Assert.Equal(50m, Balance("spender"));
        }

        [Fact]
        public void APurchaseOnThePayPageIsCreditedOnItsPaidReturn()
        {
            // The calling application puts the price into the session under the id it passes to payapi.aspx.
            Browser b = site.Register("buyer");
            // The same browser requests this page, so 25 lands under order1 in the member's own
            // session, where payapi.aspx reads the price.
            File.WriteAllText(Path.Combine(site.Site.Root, "order.aspx"), "<%@ Page Language=\"C#\" %><% Session[\"order1\"] = 25; %>");
            b.Send("order.aspx", null);
            b.Get("api/payapi.aspx?id=order1");
            b.Submit("payList", "2", "ok", "pay");
            gateway.Get(b.Location);
            string trade = Regex.Match(b.Location, "out_trade_no=(\\d+)").Groups[1].Value;
            b.Get("api/alipay_return.aspx?" + gateway.Get(gateway.Url + "/pay?out_trade_no=" + trade));
            // For this payment the return page sends the buyer back to payapi.aspx with the id and
            // trade number. The 25 is credited to the balance.
            Assert.Equal("/api/payapi.aspx?id=order1&tradeno=" + trade, b.Location);
            Assert.Equal(25m, Balance("buyer"));
        }

        [Fact]
        public void TheGenericReturnAndNotifyPagesHandAlipaysCallsToIt()
        {
            Browser b = site.Register("returner");
            string[] paid = PaidTopUp(b, 40);
            // With type=2 the generic return page gives the same redirect and credit as
            // alipay_return.aspx.
            b.Get("api/payreturn.aspx?type=2&" + paid[1]);
            Assert.Equal("/member/space-app-voucher.aspx?tradeno=" + paid[0], b.Location);
            Assert.Equal(40m, Balance("returner"));
            Assert.Equal("success", b.Send("api/paynotify.aspx?type=2", paid[1]));
        }

        [Fact]
        public void AReturnAndANotifyWhoseLastFieldIsEmptyAreVerified()
        {
            // Empty fields are left out of the signature; here the last one in name order.
            Browser b = site.Register("nocoupon");
            string[] paid = PaidTopUp(b, 10);
            // use_coupon is sent empty after the signed fields. Both the return page and the
            // notify page must still accept the query.
            b.Get("api/alipay_return.aspx?" + paid[1] + "&use_coupon=");
            Assert.Equal("/member/space-app-voucher.aspx?tradeno=" + paid[0], b.Location);
            Assert.Equal("success", b.Send("api/alipay_notify.aspx", paid[1] + "&use_coupon="));
        }

        /// <summary>
        /// A top-up on the member's page through the gateway stand-in, set paid by the test: the trade number and the
        /// gateway's signed return query.
        /// </summary>
        private string[] PaidTopUp(Browser b, int amount)
        {
            b.Get("space-app-voucher.aspx");
            b.Submit("payList", "2", "amount", amount.ToString(), "pay", "pay");
            gateway.Get(b.Location);
            string trade = Regex.Match(b.Location, "out_trade_no=(\\d+)").Groups[1].Value;
            // Returns the trade number and the signed query. The query has not yet reached the
            // site, so nothing is credited until a test replays it.
            return new[] { trade, gateway.Get(gateway.Url + "/pay?out_trade_no=" + trade) };
        }

        [Fact]
        public void AMemberExchangesNoMorePointsThanHeHolds()
        {
            // 金币 (Extend2, 100 to start with) exchanges into 积分 at 2 for 1, as the administrator's score editor saves it.
            Browser admin = site.AdminBrowser();
            admin.Get("admin/scoreeditor.aspx");
            // Extend2 is the score exchanged from and Extend1 the score exchanged into, at rate 2.
            admin.Submit("name", "金币", "unit", "枚", "rate", "2", "initial", "100", "exchange", "Extend1", "extend", "Extend2", "ok", "确定");
            Browser b = site.Register("saver");
            int id = site.UserId("saver");
            site.Scalar("insert into meta_userscore (UserId, Extend1, Extend2) values (" + id + ", 0, 60)");
            b.Get("space-app-score.aspx");
            b.Submit("ens", "Extend2", "sv", "90", "exc", "exchange");
            // The 90 asked is held to what Extend2 holds, so Extend2 ends at 0 and Extend1 at 120
            // rather than going negative.
            Assert.Equal(new object[] { 120, 0 }, new[] { "Extend1", "Extend2" }.Select(e => site.Scalar("select " + e + " from meta_userscore where UserId=" + id)));
        }
    }
}
