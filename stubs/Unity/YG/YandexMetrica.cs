// Stand-in for the Yandex Games plugin's analytics: a sent event is logged, nothing leaves the
// machine.
using UnityEngine;

namespace YG
{
    public static class YandexMetrica
    {
        public static void Send(string eventName) => Debug.Log($"YandexMetrica.Send: {eventName}");
    }
}
