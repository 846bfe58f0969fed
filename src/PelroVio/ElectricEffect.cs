using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroVio {
  /// <summary>
  /// An electric arc made of flows. Each flow is drawn as a thin core line with the point sprite
  /// laid Density times along every gap between its nodes, on the path EffectType picks. The
  /// effect stays Active while any flow is alive.
  /// </summary>
  public class ElectricEffect {
    Rectangle point_source;
    Vector2 origin;
    /// <summary>
    /// Width of the core line in pixels.
    /// </summary>
    int thickness;

    List<ElectricFlow> flows = new List<ElectricFlow>();

    public int Density = 5;
    public ElectricEffectType EffectType = ElectricEffectType.Line;

    public bool Active {
      get { return flows.Count > 0; }
    }

    public ElectricEffect(Rectangle point_source, int thickness) {
      this.point_source = point_source;
      this.thickness = thickness;
      origin = new Vector2(point_source.Width / 2f, point_source.Height / 2f);
    }

    public ElectricFlow AddFlow(TimeSpan life_span) {
      ElectricFlow flow = new ElectricFlow(life_span);
      flows.Add(flow);
      return flow;
    }

    public void Update(GameTime game_time) {
      for (int i = flows.Count - 1; i >= 0; i--) {
        flows[i].Update(game_time);
        if (flows[i].Expired)
          flows.RemoveAt(i);
      }
    }

    public void Draw(GraphicsDevice graphics_device, SpriteBatch sprite_batch, Texture2D texture) {
      PrimitiveUtil.EnsureInitialization(graphics_device);

      foreach (ElectricFlow flow in flows) {
        List<Vector2> samples = Sample(flow.GetPoints());
        for (int i = 1; i < samples.Count; i++) {
          Vector2 d = samples[i] - samples[i - 1];
          sprite_batch.Draw(PrimitiveUtil.Pixel, samples[i - 1], null, Color.White, (float)Math.Atan2(d.Y, d.X),
            new Vector2(0, 0.5f), new Vector2(d.Length(), thickness), SpriteEffects.None, 0);
        }
        foreach (Vector2 sample in samples)
          sprite_batch.Draw(texture, sample, point_source, Color.White, 0, origin, 1f, SpriteEffects.None, 0);
      }
    }

    List<Vector2> Sample(List<Vector2> points) {
      List<Vector2> samples = new List<Vector2>();
      int n = points.Count;
      if (n < 2) {
        samples.AddRange(points);
        return samples;
      }

      if (EffectType == ElectricEffectType.Bezier) {
        int total = Density * (n - 1);
        for (int s = 0; s <= total; s++)
          samples.Add(Bezier(points, (float)s / total));
        return samples;
      }

      for (int i = 0; i < n - 1; i++) {
        for (int s = 0; s < Density; s++) {
          float amount = (float)s / Density;
          if (EffectType == ElectricEffectType.CatmullRom)
            samples.Add(Vector2.CatmullRom(points[Math.Max(i - 1, 0)], points[i], points[i + 1], points[Math.Min(i + 2, n - 1)], amount));
          else
            samples.Add(Vector2.Lerp(points[i], points[i + 1], amount));
        }
      }
      samples.Add(points[n - 1]);
      return samples;
    }

    /// <summary>
    /// De Casteljau over all the points, so the curve only touches the two ends.
    /// </summary>
    static Vector2 Bezier(List<Vector2> points, float amount) {
      Vector2[] p = points.ToArray();
      for (int k = p.Length - 1; k > 0; k--)
        for (int i = 0; i < k; i++)
          p[i] = Vector2.Lerp(p[i], p[i + 1], amount);
      return p[0];
    }
  }
}
