/*
 * Four binding scopes, ordered from a node's children out to the whole project.
 */
using UnityEngine;

public enum BindRange
{
    InChildren,
    InSamePrefab,
    InHierarchy,
    InProject
}
