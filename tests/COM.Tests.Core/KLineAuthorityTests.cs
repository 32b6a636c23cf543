/*
 * Checks that T2Operate.GetKLineAuthority queries functions 315010 and 80054643 with their keys
 * and fills GlobalData.KLineAuthorityDic for 11112 and 11115. The tests expect both entries to be
 * true when each answer holds its field as "1", and both false when one answer lacks the field and
 * the other is an error.
 */
using COM.Model;
using COM.T2;
using HSUCF.Service;
using System.Linq;
using Xunit;
using static COM.Tests.Support;

namespace COM.Tests.Core
{
    public class KLineAuthorityTests
    {
        private static T2Backend AttachedBackend()
        {
            var backend = new T2Backend();
            backend.Attach();
            // KLineAuthorityDic is static, so it is cleared first so that no earlier test's rights
            // leak into this one.
            GlobalData.KLineAuthorityDic.Clear();
            return backend;
        }

        [Fact]
        public void RightsOfBothTradeModes()
        {
            var backend = AttachedBackend();
            backend.Answer(315010, Row("result", "1"));
            backend.Answer(80054643, Row("value", "1"));

            T2Operate.GetKLineAuthority();

            Assert.True(GlobalData.KLineAuthorityDic[11112]);
            Assert.True(GlobalData.KLineAuthorityDic[11115]);
            Assert.Equal("K_AUTHORITY", backend.Sent(315010)["key"]);
            Assert.Equal("is_show_kline", backend.Sent(80054643)["key"]);
            // The second query goes to system number 2, unlike the first.
            Assert.Equal(2, backend.Requests.Single(r => r.FunctionID == 80054643).SystemNo);
        }

        [Fact]
        public void AnAnswerWithoutItsFieldOrAnErrorGivesNoRight()
        {
            var backend = AttachedBackend();
            backend.Answer(315010, Row("other", "1"));
            backend.AnswerError(80054643, "[1][busy][]");

            T2Operate.GetKLineAuthority();

            Assert.False(GlobalData.KLineAuthorityDic[11112]);
            Assert.False(GlobalData.KLineAuthorityDic[11115]);
        }
    }
}
