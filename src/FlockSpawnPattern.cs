/*
 * Names three flock spawn patterns, with FiringSquad at zero as the default.
 */
using System;
using UnityEngine;

public enum FlockSpawnPattern
{
    FiringSquad,
    Grid,
    Random
}
