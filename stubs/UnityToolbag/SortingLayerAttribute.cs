// Stand-in for UnityToolbag's [SortingLayer]: an inspector attribute, nothing at run time.
using System;

namespace UnityToolbag
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SortingLayerAttribute : Attribute { }
}
