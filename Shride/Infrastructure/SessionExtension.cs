/*
 * Extension methods that keep objects in ASP.NET Core session state as JSON strings and read them
 * back as a given type.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Shride.Infrastructure
{
    public static class SessionExtension
    {
        public static void SetJson(this ISession session, string key, object value)
        {
            session.SetString(key, JsonConvert.SerializeObject(value));
        }
        public static T GetJson<T>(this ISession session, string key) 
        {
            string sessionData = session.GetString(key);
            // A missing key gives default(T), which is null for reference types.
            return sessionData == null ? default(T) :
            JsonConvert.DeserializeObject<T>(sessionData);
        }
    }
}
