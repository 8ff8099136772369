// Stand-in for SharpGL: the scene graph types DortaVan builds its view from.
using System.Collections.Generic;
using System.Drawing;
using SharpGL.SceneGraph.Cameras;
using SharpGL.SceneGraph.Core;
using SharpGL.SceneGraph.Effects;

namespace SharpGL.SceneGraph
{
    /// <summary>
    /// Holds the scene graph as plain data: Scene.Render walks the element tree from SceneContainer
    /// and calls Render only on elements that implement IRenderable.
    /// </summary>
    public class Vertex
    {
        public Vertex(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
    }

    public class Scene
    {
        public SceneElement SceneContainer { get; } = new SceneElement { Name = "Scene Container" };
        public LookAtCamera CurrentCamera { get; set; } = new LookAtCamera();
        public bool RenderBoundingVolumes { get; set; } = true;

        /// <summary>
        /// Walks the tree in order: an element's effects are pushed, it renders, its children
        /// follow, and its effects are popped again.
        /// </summary>
        public void Render(OpenGL gl) => Render(gl, SceneContainer);

        private static void Render(OpenGL gl, SceneElement element)
        {
            foreach (var effect in element.Effects) effect.Push(gl, element);
            (element as IRenderable)?.Render(gl, RenderMode.Render);
            foreach (var child in element.Children.ToArray()) Render(gl, child);
            for (int i = element.Effects.Count - 1; i >= 0; i--) element.Effects[i].Pop(gl, element);
        }
    }
}

namespace SharpGL.SceneGraph.Core
{
    public enum RenderMode
    {
        Render
    }

    public interface IRenderable
    {
        void Render(OpenGL gl, RenderMode renderMode);
    }

    public class SceneElement
    {
        public string Name { get; set; }
        public List<SceneElement> Children { get; } = new List<SceneElement>();
        public List<Effect> Effects { get; } = new List<Effect>();
        public void AddChild(SceneElement child) => Children.Add(child);
        public void AddEffect(Effect effect) => Effects.Add(effect);
    }
}

namespace SharpGL.SceneGraph.Effects
{
    public abstract class Effect
    {
        public abstract void Push(OpenGL gl, SceneElement parentElement);
        public abstract void Pop(OpenGL gl, SceneElement parentElement);
    }

    public abstract class ArcBallEffect : Effect
    {
    }
}

namespace SharpGL.SceneGraph.Cameras
{
    public class LookAtCamera
    {
        public Vertex Position { get; set; } = new Vertex(-10, -10, 10);
        public Vertex Target { get; set; } = new Vertex(0, 0, 0);
        public Vertex UpVector { get; set; } = new Vertex(0, 0, 1);
    }
}

namespace SharpGL.SceneGraph.Primitives
{
    public class Folder : SceneElement
    {
    }
}

namespace SharpGL.SceneGraph.Assets
{
    public class Material
    {
        public Color Emission { get; set; }
        public Color Diffuse { get; set; }
    }
}

namespace SharpGL.SceneGraph.Quadrics
{
    using SharpGL.SceneGraph.Assets;

    public class LinearTransformation
    {
        public float TranslateX { get; set; }
        public float TranslateY { get; set; }
        public float RotateX { get; set; }
        public float RotateY { get; set; }
    }

    /// <summary>
    /// Cylinder does not implement IRenderable here, so its radii, slices, transformation and
    /// material are stored but never drawn, unlike SharpGL, where a cylinder draws itself.
    /// </summary>
    public class Cylinder : SceneElement
    {
        public double BaseRadius { get; set; }
        public double TopRadius { get; set; }
        public double Height { get; set; }
        public int Slices { get; set; }
        public LinearTransformation Transformation { get; } = new LinearTransformation();
        public Material Material { get; set; }
    }
}
