using ApiManager.Response;
using Newtonsoft.Json;
using Xunit;

namespace LiftingGear.Tests
{
    public class ApiResponseTests
    {
        [Fact]
        public void ListResponseReadsEntitiesUnderTheirJsonNames()
        {
            var json = "{\"TotalRecords\":1,\"Errors\":[],\"CriticalityList\":[{\"CriticalityId\":3,\"ColorHexCode\":\"#FF0000\"}]}";
            var res = JsonConvert.DeserializeObject<CriticalityListResponse>(json);
            Assert.True(res.Success);
            Assert.Equal(1, res.TotalRecords);
            Assert.Equal("#FF0000", res.CriticalityList[0].ColorCode);

            var failed = JsonConvert.DeserializeObject<CriticalityListResponse>("{\"Errors\":[\"denied\"]}");
            Assert.False(failed.Success);
        }
    }
}
