// Stand-in for MvvmCross 5 (IMvxJsonConverter and the Json plugin's MvxJsonConverter, on Newtonsoft.Json): only what this project calls.
using MvvmCross.Platform.Platform;
using Newtonsoft.Json;

namespace MvvmCross.Platform.Platform
{
    public interface IMvxJsonConverter
    {
        T DeserializeObject<T>(string input);

        string SerializeObject(object toSerialise);
    }
}

namespace MvvmCross.Plugins.Json
{
    public class MvxJsonConverter : IMvxJsonConverter
    {
        public T DeserializeObject<T>(string input)
        {
            return JsonConvert.DeserializeObject<T>(input);
        }

        public string SerializeObject(object toSerialise)
        {
            return JsonConvert.SerializeObject(toSerialise);
        }
    }
}
