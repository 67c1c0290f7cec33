/*
 * Plain particle data. The Particle struct keeps velocity and acceleration per axis along with
 * behaviour flags. TEParticle is a class with a vector velocity and a flags enum, and
 * TEGravityWell holds a point with a gravity strength, size and lifetime. Reset and ResetState
 * return a reused particle to its defaults before it is filled in again.
 */
using UnityEngine;

namespace TileEngine.Particles
{
    /// <summary>
    /// Particle is a struct, so changes made to a copy, such as a value read out of a list, do not
    /// reach the stored element.
    /// </summary>
    public struct Particle
    {
        public Color32 color;
        public Vector3 position;
        public float velocityX, velocityY, velocityZ, accelerationX, accelerationY, accelerationZ, mass, size, lifetime, splatterSize, dragCoefficient;
        public bool isAlive, noGravity, isSplatter, noCollisions, collideWithProps, destroyOnCollision, isStatic;

        public void SetVelocity(Vector3 velocity)
        {
            velocityX = velocity.x;
            velocityY = velocity.y;
            velocityZ = velocity.z;
        }

        /// <summary>
        /// Color, position, size and splatterSize are left unchanged, so the caller must set them.
        /// mass returns to 0.1, and all motion, drag and lifetime return to zero.
        /// </summary>
        internal void Reset()
        {
            isAlive = true;
            isSplatter = false;
            noGravity = false;
            noCollisions = false;
            collideWithProps = false;
            destroyOnCollision = false;
            isStatic = false;
            dragCoefficient = 0;
            lifetime = 0;
            mass = 0.1f;
            accelerationX = accelerationY = accelerationZ = velocityX = velocityY = velocityZ = 0;
        }

        internal Vector3 GetVelocity()
        {
            return new Vector3(velocityX, velocityY, velocityZ);
        }
    }

    public class TEGravityWell
    {
        public Vector3 position;
        public float gravity;
        public float lifetime;
        public float size;
    }

    public class TEParticle
    {
        public Color32 color;
        public Vector3 position;
        public float size, lifetime;
        public Vector3 velocity;
        public float splatterSize;
        public float drag;
        public TEParticleFlag flags;

        public TEParticle()
        {
        }

        internal void ResetState()
        {
            flags = TEParticleFlag.None;
            drag = 0;
            lifetime = 0;
        }
    }
}
