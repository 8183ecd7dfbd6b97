// Stand-in for the Supersonic ads SDK (global Supersonic.Agent). A plain stand-in: shows no ads, the agent only logs each call.
using UnityEngine;

public interface SupersonicIAgent
{
    void start();
    void onPause();
    void onResume();
}

public static class Supersonic
{
    public static SupersonicIAgent Agent { get; } = new LoggingAgent();

    sealed class LoggingAgent : SupersonicIAgent
    {
        public void start() => Debug.Log("Supersonic: start");
        public void onPause() => Debug.Log("Supersonic: onPause");
        public void onResume() => Debug.Log("Supersonic: onResume");
    }
}
