using COM.Model;
using COM.T2;
using HSUCF.Service;
using System.Collections.Generic;
using Xunit;

namespace COM.Tests.Core
{
    public class KLineAuthorityTests
    {
        private static T2Backend Backend()
        {
            var backend = new T2Backend();
            backend.Attach();
            GlobalData.KLineAuthorityDic.Clear();
            return backend;
        }

        private static IEnumerable<IDictionary<string, object>> Rows(string field, string value)
        {
            return new[] { new Dictionary<string, object> { { field, value } } };
        }

        [Fact]
        public void RightsOfBothTradeModes()
        {
            var backend = Backend();
            backend.On(315010, r => Rows("result", "1"));
            backend.On(80054643, r => Rows("value", "1"));

            T2Operate.GetKLineAuthority();

            Assert.True(GlobalData.KLineAuthorityDic[11112]);
            Assert.True(GlobalData.KLineAuthorityDic[11115]);
            Assert.Equal("K_AUTHORITY", backend.Requests.Find(r => r.FunctionID == 315010).Fields["key"]);
            Assert.Equal("is_show_kline", backend.Requests.Find(r => r.FunctionID == 80054643).Fields["key"]);
        }

        [Fact]
        public void AnAnswerWithoutItsFieldOrAnErrorGivesNoRight()
        {
            var backend = Backend();
            backend.On(315010, r => Rows("other", "1"));
            backend.On(80054643, r => new[] { new Dictionary<string, object> { { "error_no", 1 }, { "error_info", "[1][busy][]" } } });

            T2Operate.GetKLineAuthority();

            Assert.False(GlobalData.KLineAuthorityDic[11112]);
            Assert.False(GlobalData.KLineAuthorityDic[11115]);
        }
    }
}
