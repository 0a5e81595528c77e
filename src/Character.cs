/*
 * Concrete character type that passes every constructor argument unchanged to CharacterBase and
 * adds no members.
 */
using UnityEngine;


public class Character : CharacterBase
{
    public Character(string name, CharacterState state, int tileX, int tileY, float speed, Vector2 position)
        : base(name, state, tileX, tileY, speed, position)
    {
    }
}
