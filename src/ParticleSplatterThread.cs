using System.Collections.Generic;
using UnityEngine;
using TileEngine.Particles;
using TileEngine.TileMap;
using VoxelEngine;
using VoxelEngine.Renderers;
using VoxelEngine.Threading;
using VoxelEngine.TileEngine.Generators;

/// <summary>
/// Fixed-size ring of particles written by EmitParticle and advanced by the worker in DoWork;
/// results reach the map only through OnWorkDone.
/// </summary>
sealed class ParticleSplatterThread : SyncedThread {

  private Map map;
  private Particle[] particles;
  private int particlePointer;
  private BillboardRenderBuffer drawBuffer;

  private float deltaTime;
  private float deltaTimeSquared;
  private float lastTime;

  // Debug
  private int debugFacesDrawn;

  internal List<VoxelModification> PendingModifications;
  internal Mesh OutputMesh;
  internal int LastSplatterCount;

  /// <summary>
  /// Capacity must be at least 1, otherwise EmitParticle indexes an empty array and the modulo
  /// divides by zero.
  /// </summary>
  public ParticleSplatterThread(Map map, int capacity) {

    particles = new Particle[capacity];
    this.map = map;

    this.PendingModifications = new List<VoxelModification>();

    this.OutputMesh = new Mesh();
    this.drawBuffer = new BillboardRenderBuffer();
    this.lastTime = Time.timeSinceLevelLoad;
  }

  /// <summary>
  /// Once the ring is full, the oldest slot is reset and reused, so emitting more than capacity
  /// particles overwrites live ones.
  /// </summary>
  public void EmitParticle(AddParticleHandler addParticle) {
    particles[particlePointer].Reset();
    addParticle(ref particles[particlePointer]);
    particlePointer = (particlePointer + 1) % particles.Length;
  }

  protected override void OnWorkStart() {
    // Time is sampled once per work cycle, so every particle in a cycle advances by the same step.
    this.deltaTime = Time.timeSinceLevelLoad - this.lastTime;
    this.lastTime = Time.timeSinceLevelLoad;
    this.drawBuffer.SetTransform(Camera.main.transform.forward, Camera.main.transform.up);
  }

  protected override void OnWorkDone() {
    // The mesh is rebuilt here, after the worker's pass, from the faces the worker added to the
    // draw buffer.
    this.drawBuffer.UpdateMesh(this.OutputMesh);

    // Insert voxel modifications into the map
    // Do this in the foreground thread so locking is possible
    foreach (VoxelModification modification in this.PendingModifications) {
      // Modifications gathered by the worker are applied here, then cleared so each edit is
      // applied once.
      this.map.AddModification(modification);
    }
    this.PendingModifications.Clear();
  }

  protected override void DoWork() {
    // Diagnostic
    this.debugFacesDrawn = 0;

    // deltaTime should only be computed once per frame
    this.deltaTimeSquared = 0.5f * deltaTime * deltaTime;

    // Every cycle starts a fresh buffer, so only particles simulated this cycle get drawn.
    drawBuffer.Begin(Vector3.zero);

    // Loop through each particle
    for (int i = 0; i < particles.Length; i++) {
      // Reject particles that are dead
      if (!particles[i].isAlive) {
        continue;
      }

      Simulate(ref particles[i]);
    }

    this.LastSplatterCount = debugFacesDrawn;
  }

  /* Simulate one frame for one particle */
  private void Simulate(ref Particle particle) {

    // Should delete itself
    if (particle.lifetime < 0) {
      return;
    }

    // x1..z1 hold the start and x2..z2 the predicted end; the segment between them is what the
    // collision ray covers.
    PositionVector pos = new PositionVector() {
      x1 = particle.position.x,
      y1 = particle.position.y,
      z1 = particle.position.z
    };

    // Calculate drag components for each axis
    // http://en.wikipedia.org/wiki/File:Drag_coefficient_%28sphere%29.PNG
    float drag = -0.6f * particle.dragCoefficient / 100f;
    // Squaring loses the sign of the velocity, so each axis is flipped below when the velocity is
    // negative.
    float dragX = particle.velocityX * particle.velocityX * drag;
    float dragY = particle.velocityY * particle.velocityY * drag;
    float dragZ = particle.velocityZ * particle.velocityZ * drag;
    // Update drag sign for each axis
    if (particle.velocityX < 0) {
      dragX = -dragX;
    }
    if (particle.velocityY < 0) {
      dragY = -dragY;
    }
    if (particle.velocityZ < 0) {
      dragZ = -dragZ;
    }

    // Apply gravity
    dragY -= particle.mass * 9.8f;

    // Compute the next theoretical position of the particle based on air resistance and stuff

    // 1st factor - Initial velocity
    pos.x2 = pos.x1 + particle.velocityX * deltaTime;
    // Position uses last cycle's acceleration: x2 = x1 + v*dt + 0.5*a*dt^2, e.g. v=2, a=-10,
    // dt=0.1 gives a change of 0.2-0.05 = 0.15.
    pos.y2 = pos.y1 + particle.velocityY * deltaTime;
    pos.z2 = pos.z1 + particle.velocityZ * deltaTime;

    // 2nd factor - Initial acceleration
    pos.x2 += deltaTimeSquared * particle.accelerationX;
    pos.y2 += deltaTimeSquared * particle.accelerationY;
    pos.z2 += deltaTimeSquared * particle.accelerationZ;

    // Calculate next velocity
    // 3rd factor - Rate of change in motion
    particle.velocityX += 0.5f * ((dragX / particle.mass) + particle.accelerationX) * deltaTime;
    // The velocity adds half of (new force/mass + old acceleration) times dt; the stored
    // acceleration is replaced right after for the next cycle.
    particle.velocityY += 0.5f * ((dragY / particle.mass) + particle.accelerationY) * deltaTime;
    particle.velocityZ += 0.5f * ((dragZ / particle.mass) + particle.accelerationZ) * deltaTime;

    // Gravity was folded into dragY before the division by mass, so accelerationY is (drag - mass*9.8)/mass.
    particle.accelerationX = dragX / particle.mass;
    particle.accelerationY = dragY / particle.mass;
    particle.accelerationZ = dragZ / particle.mass;

    // Check for collision
    float hitDistance;
    Vector3 hitNormal;

    // The ray length is the full step, so a hit is found anywhere between the old and new
    // position.
    Ray ray = new Ray(pos.Start, pos.Direction);

    // Static particles skip collision so that, once settled, they are not tested again.
    if (!particle.noCollisions && !particle.isStatic && map.IntersectRay(ref ray, pos.Magnitude(), out hitDistance, out hitNormal, false, !particle.collideWithProps, false)) {

      // Constantly check splatter particles
      if (particle.isSplatter) {
        // A splatter ends at the hit point and its normal update is skipped, so it is never drawn
        // or moved again.
        AddSplatter(ref particle, ref ray, ref hitNormal, hitDistance);
        return;
      }
      // Delete particle on contact?
      if (particle.destroyOnCollision) {
        particle.isAlive = false;
      }
      else {
        // Simulate bounce
        Vector3 vel = Vector3.Reflect(particle.GetVelocity(), hitNormal);
        // Bounce specific effect
        vel *= 0.5f;

        // Can the particle be considered static? If so, give it this special status to avoid clipping through the floor.
        if (Mathf.Abs(vel.y) < 1f && hitNormal.y != 0f) {
          // A slow bounce off a surface with a vertical normal component freezes the particle;
          // with zero velocity it no longer moves.
          pos.x2 += vel.x * deltaTime;
          pos.y2 += vel.y * deltaTime;
          pos.z2 += vel.z * deltaTime;
          particle.isStatic = true;
          particle.velocityZ = particle.velocityY = particle.velocityX = 0;
        }
        else {
          // Fast bounces keep 0.5 * 0.95 = 47.5% of the reflected speed.
          particle.velocityX = vel.x * 0.95f;
          particle.velocityY = vel.y * 0.95f;
          particle.velocityZ = vel.z * 0.95f;
        }
      }
    }

    // Update particle position
    particle.position.x = pos.x2;
    particle.position.y = pos.y2;
    particle.position.z = pos.z2;

    // Lifetime
    particle.lifetime -= deltaTime;
    // Fade
    particle.size = Mathf.Min(particle.size, (particle.lifetime + 0.3f) * 0.1f);

    // Check bounds - has it gone thru the ground?
    if (particle.position.y < 0f) {
      // Below y = 0 the particle is killed, but it is still drawn once more this cycle.
      particle.isAlive = false;
    }

    // Alpha is forced to opaque on every drawn particle.
    particle.color.a = 255;

    // Count particles
    if (particle.isSplatter) {
      debugFacesDrawn++;
    }
    drawBuffer.AddFace(ref particle.position, BlockFace.Top, ref particle.color, particle.size, particle.size, particle.size);
  }

  private void AddSplatter(ref Particle particle, ref Ray ray, ref Vector3 normal, float distance) {

    // Hit point = origin + direction * distance, taken from the same ray used for the intersection
    // test.
    particle.position.x = ray.origin.x + ray.direction.x * distance;
    particle.position.y = ray.origin.y + ray.direction.y * distance;
    particle.position.z = ray.origin.z + ray.direction.z * distance;
    particle.isAlive = false;

    // Fall back to the particle size when no splatter size is set
    float splatterSize = particle.splatterSize;
    // A zero splatter size falls back to the particle size.
    if (splatterSize == 0) {
      splatterSize = particle.size;
    }

    // Crappy platforms will use shitty splatter
    if (GenerationSettings.LowQualitySplatter) {
      // Both shapes paint with the particle colour packed as an int; the setting only picks the
      // shape type.
      this.PendingModifications.Add(new SplatterShapeAndroid(ref particle.position, splatterSize, ref normal) {
        type = VoxelModificationType.Paint,
        color = HelperFunctions.ColorToInt(ref particle.color)
      });
    }
    else
    {
      this.PendingModifications.Add(new SplatterShape(ref particle.position, splatterSize, ref normal) {
        type = VoxelModificationType.Paint,
        color = HelperFunctions.ColorToInt(ref particle.color)
      });
    }
  }
}
