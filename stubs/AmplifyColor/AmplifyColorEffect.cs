// Stand-in for Amplify Color's camera effect: a component that is switched on and off, nothing is graded.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour { }
