using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PelroVio {
  /// <summary>
  /// One strand of an electric arc: nodes along a path that jitter sideways, each within its
  /// own deviation. A node with deviation 0 or less stays pinned to its place. When weapon is set
  /// the last node follows it.
  /// </summary>
  public class ElectricFlow {
    static Random random = new Random();

    public Main.Weapon weapon;

    List<Vector2> positions = new List<Vector2>();
    List<float> deviations = new List<float>();
    List<float> speeds = new List<float>();
    List<float> offsets = new List<float>();

    TimeSpan life_span;

    internal ElectricFlow(TimeSpan life_span) {
      this.life_span = life_span;
    }

    internal bool Expired {
      get { return life_span <= TimeSpan.Zero; }
    }

    public void AddNode(Vector2 position, float deviation, float speed) {
      positions.Add(position);
      deviations.Add(deviation);
      speeds.Add(speed);
      offsets.Add(0);
    }

    internal void Update(GameTime game_time) {
      life_span -= game_time.ElapsedGameTime;
      if (weapon != null && positions.Count > 0)
        positions[positions.Count - 1] = weapon.Position;

      // speed 1 moves a node half way to a new random offset each 1/60 s.
      float dt = (float)game_time.ElapsedGameTime.TotalSeconds;
      for (int i = 0; i < offsets.Count; i++) {
        if (deviations[i] <= 0) {
          offsets[i] = 0;
          continue;
        }
        float target = ((float)random.NextDouble() * 2 - 1) * deviations[i];
        offsets[i] = MathHelper.Lerp(offsets[i], target, MathHelper.Clamp(speeds[i] * dt * 30, 0, 1));
      }
    }

    /// <summary>
    /// The nodes as they are now, moved off the path along its normal.
    /// </summary>
    internal List<Vector2> GetPoints() {
      List<Vector2> points = new List<Vector2>(positions.Count);
      Vector2 normal = Vector2.Zero;
      if (positions.Count > 1) {
        Vector2 d = positions[positions.Count - 1] - positions[0];
        if (d != Vector2.Zero)
          normal = Vector2.Normalize(new Vector2(-d.Y, d.X));
      }
      for (int i = 0; i < positions.Count; i++)
        points.Add(positions[i] + normal * offsets[i]);
      return points;
    }
  }
}
