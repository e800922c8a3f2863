// Stand-in for the GUI Animator asset: the code only imports its namespaces.
namespace GUIAnimator { }
namespace GUIAnimatorNS { }
namespace GUIAnimatorNS.Example { }
