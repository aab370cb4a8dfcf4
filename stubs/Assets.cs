// Plain stand-ins for the game's outside assets: the ConsoliAds ad service (prints what it would
// show, shows no ad), the Invector player controller and melee manager, the SWS waypoint mover,
// the on-screen TouchController and the TweenPosition tween. Only the members the scripts call.
using System;
using UnityEngine;

public class ConsoliAds
{
    public static ConsoliAds Instance { get; } = new ConsoliAds();
    public void ShowInterstitial(int sceneIndex) => Console.WriteLine("[ads] would show interstitial " + sceneIndex);
    public void ShowBanner(int sceneIndex) => Console.WriteLine("[ads] would show banner " + sceneIndex);
    public void HideBanner() => Console.WriteLine("[ads] would hide the banner");
    public void LogScreen(string screenName) => Console.WriteLine("[ads] screen " + screenName);
}

namespace Invector.CharacterController
{
    public class vTopDownController : MonoBehaviour
    {
        public bool stopMove, LockMovement, crouch;
    }
}

public class vMeleeManager : MonoBehaviour
{
    public bool applyDamage;
}

namespace SWS
{
    public class splineMove : MonoBehaviour
    {
        /// <summary>Ends the movement along the spline; the stand-in moves nothing.</summary>
        public void Stop() { }
    }
}

public class TouchController : MonoBehaviour
{
    public TouchZone[] touchZones;
}

public class TouchZone : MonoBehaviour
{
    public void Show() => gameObject.SetActive(true);
}

public class TweenPosition : MonoBehaviour { }
