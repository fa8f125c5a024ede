/*
 * Declares three enums: ability kinds, spawn direction choices and allowed walk directions.
 */
using UnityEngine;

public enum Ability {
    Walker,
    Blocker,
    Bridge,
    Rush,
    Explode,
    Jump,
    Bomb,
    Nuke,
    Speed
}
public enum SpawnDirection {
    Left,
    Right,
    Alternate
}
public enum AllowedWalkDirection {
    Left,
    Right,
    Both
}
