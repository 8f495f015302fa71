// Stand-in for Farseer Physics 2.x (no registry serves it): a rigid body with mass, forces, impulses, drag and integration.
using System;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    public class Body
    {
        // Public fields, as the game reads and writes them directly (also by ref).
        public Vector2 position;
        public Vector2 LinearVelocity;

        internal PhysicsSimulator simulator;
        internal float rotation;
        internal float inverseMass = 1f;
        internal float inverseInertia = 1f;
        private float totalRotation;
        private float mass = 1f;
        private float momentOfInertia = 1f;
        private Vector2 force;
        /// <summary>
        /// These two drag coefficients are fixed constants in this stub, while Farseer's Body
        /// exposes the quadratic and rotational drag coefficients as settable properties.
        /// </summary>
        private const float QuadraticDragCoefficient = 0.001f;
        private const float RotationalDragCoefficient = 0.001f;

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public float Rotation
        {
            get { return rotation; }
            set
            {
                rotation = value;
                totalRotation = value;
            }
        }

        public float TotalRotation
        {
            get { return totalRotation; }
        }

        public float AngularVelocity { get; set; }

        /// <summary>
        /// A mass of zero gives an infinite inverse mass in this stub, while Farseer's Body throws
        /// an ArgumentException when the mass is set to zero.
        /// </summary>
        public float Mass
        {
            get { return mass; }
            set
            {
                mass = value;
                inverseMass = 1f / value;
            }
        }

        public float MomentOfInertia
        {
            get { return momentOfInertia; }
            set
            {
                momentOfInertia = value;
                inverseInertia = 1f / value;
            }
        }

        public bool IsStatic { get; set; }
        public bool Enabled { get; set; } = true;
        public bool IgnoreGravity { get; set; }
        public float LinearDragCoefficient { get; set; } = 0.001f;
        public bool IsQuadraticDragEnabled { get; set; }
        public object Tag { get; set; }

        /// <summary>Disabled and static bodies neither move nor take contact impulses.</summary>
        internal bool IsMovable
        {
            get { return Enabled && !IsStatic; }
        }

        public void ApplyForce(Vector2 amount)
        {
            force += amount;
        }

        public void ApplyForce(ref Vector2 amount)
        {
            force += amount;
        }

        public void ApplyImpulse(Vector2 amount)
        {
            LinearVelocity += amount * inverseMass;
        }

        public void ApplyImpulse(ref Vector2 amount)
        {
            LinearVelocity += amount * inverseMass;
        }

        public void ApplyAngularImpulse(float amount)
        {
            AngularVelocity += amount * inverseInertia;
        }

        public void ResetDynamics()
        {
            LinearVelocity = Vector2.Zero;
            AngularVelocity = 0f;
            force = Vector2.Zero;
        }

        public Matrix GetBodyMatrix()
        {
            return Matrix.CreateRotationZ(rotation) * Matrix.CreateTranslation(position.X, position.Y, 0f);
        }

        public Vector2 GetWorldPosition(Vector2 localPosition)
        {
            return position + Rotate(localPosition, rotation);
        }

        internal static Vector2 Rotate(Vector2 v, float angle)
        {
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            return new Vector2(c * v.X - s * v.Y, s * v.X + c * v.Y);
        }

        /// <summary>Gravity, the accumulated force and drag change the velocities; the force is
        /// then cleared. Drag is applied implicitly so that large coefficients on light bodies
        /// stay stable.</summary>
        internal void IntegrateVelocity(Vector2 gravity, float dt)
        {
            if (IsMovable)
            {
                if (inverseMass > 0f)
                {
                    float drag = LinearDragCoefficient;
                    if (IsQuadraticDragEnabled)
                    {
                        drag += QuadraticDragCoefficient * LinearVelocity.Length();
                    }
                    LinearVelocity += force * inverseMass * dt;
                    if (!IgnoreGravity)
                    {
                        LinearVelocity += gravity * dt;
                    }
                    LinearVelocity /= 1f + drag * inverseMass * dt;
                }
                if (inverseInertia > 0f)
                {
                    AngularVelocity /= 1f + RotationalDragCoefficient * inverseInertia * dt;
                }
            }
            force = Vector2.Zero;
        }

        internal void IntegratePosition(float dt)
        {
            if (!IsMovable)
            {
                return;
            }
            if (inverseMass > 0f)
            {
                position += LinearVelocity * dt;
            }
            if (inverseInertia > 0f)
            {
                float turn = AngularVelocity * dt;
                totalRotation += turn;
                rotation = (rotation + turn) % MathHelper.TwoPi;
                if (rotation < 0f)
                {
                    rotation += MathHelper.TwoPi;
                }
            }
        }
    }
}
