// Stand-in for the namespaces of outside assets that the scripts name in using lines and use nothing
// of (DOTween, TouchScript, the spline store, Invector's AI): empty declarations.
namespace DG.Tweening { }
namespace TouchScript.Gestures.TransformGestures { }
namespace Stores.Splines { }
namespace Invector.vCharacterController.AI.FSMBehaviour { }
