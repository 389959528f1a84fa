/*
 * Renders the particles from a file as spheres and lets the user orbit a camera around them. The
 * constructor loads the particles and aims the camera at their centroid. Update turns keys into
 * rotations of the camera-to-target vector and the up vector, then places the camera from the
 * fixed target. Draw renders one scaled sphere model per particle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Game
{
    /// <summary>
    /// r is the position the file stores, and a is the radius the header carries, which Draw uses
    /// as the sphere's scale.
    /// </summary>
    public class particle
    {
        public Vector3 r;
        public Vector3 v;
        public Vector3 f;
        public double a = 1.0;

        public particle()
        { }
    }

    public class Game : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Model sphere;
        int n;
        particle[] particles;
        float aspectRatio;
        float a;
        /// <summary>
        /// Rotation speed in radians per millisecond: at about 16.7 ms per frame a held key turns
        /// the view about 0.83 degrees, or 50 degrees per second.
        /// </summary>
        float rotaterate = MathHelper.ToRadians(.05f);
        /// <summary>
        /// Zoom step in world units per frame; unlike rotation, it is not scaled by elapsed time.
        /// </summary>
        float zoomrate = 2f;
        Vector3 cameraPosition = new Vector3(150, 0, 0);
        Vector3 cameraTarget = new Vector3(0, 0, 0);
        Vector3 cameraUpVector;

        public Game()
            : base()
        {
            graphics = new GraphicsDeviceManager(this);
            this.graphics.IsFullScreen = false;
            this.graphics.PreferredBackBufferHeight = 900;
            this.graphics.PreferredBackBufferWidth = 1600;
            Content.RootDirectory = "Content";
            cameraUpVector = Vector3.Up;

            particles = A3RHelper.LoadA3R("test100.a3r");

            // An empty file makes particles[0] throw here, before the division by n below is
            // reached.
            a = (float)particles[0].a;
            n = particles.Length;

            // The target is the mean position; for particles at (0,0,0) and (10,0,0) it is
            // (5,0,0).
            for (int i = 0; i < n; i++)
                cameraTarget += particles[i].r;
            cameraTarget /= n;
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            this.sphere = Content.Load<Model>("Models\\sphere");
            this.aspectRatio = this.graphics.GraphicsDevice.Viewport.AspectRatio;
        }

        protected override void UnloadContent()
        {

        }

        protected override void Update(GameTime gameTime)
        {
            KeyboardState keyboardState = Keyboard.GetState();
            if (keyboardState.IsKeyDown(Keys.Escape)) { this.Exit(); }

            // Keys change d and the up vector, and the camera is then placed at target minus d, so
            // the target itself never moves.
            Vector3 d = cameraTarget - cameraPosition;
            Vector3 d_hat = d;
            d_hat.Normalize();
            Vector3 u_hat = cameraUpVector;
            // r_hat and d_hat come from the start of the frame, so keys held together all rotate
            // about these same axes.
            Vector3 r_hat = Vector3.Cross(d_hat, u_hat);

            // For yaw, left and right turn d about the up vector by elapsed milliseconds times
            // rotaterate, with opposite signs.
            if (keyboardState.IsKeyDown(Keys.Right) || keyboardState.IsKeyDown(Keys.D))
            {
                d = Vector3.Transform(d,
                    Matrix.CreateFromAxisAngle(u_hat,
                        -(float)gameTime.ElapsedGameTime.TotalMilliseconds * rotaterate));
            }

            if (keyboardState.IsKeyDown(Keys.Left) || keyboardState.IsKeyDown(Keys.A))
            {
                d = Vector3.Transform(d,
                    Matrix.CreateFromAxisAngle(u_hat,
                        (float)gameTime.ElapsedGameTime.TotalMilliseconds * rotaterate));
            }

            // Pitch turns d and the up vector together about the right axis, so they keep the same
            // angle to each other.
            if (keyboardState.IsKeyDown(Keys.W))
            {
                d = Vector3.Transform(d,
                    Matrix.CreateFromAxisAngle(r_hat,
                        (float)gameTime.ElapsedGameTime.TotalMilliseconds * rotaterate));
                u_hat = Vector3.Transform(u_hat,
                    Matrix.CreateFromAxisAngle(r_hat,
                        (float)gameTime.ElapsedGameTime.TotalMilliseconds * rotaterate));
            }

            if (keyboardState.IsKeyDown(Keys.S))
            {
                d = Vector3.Transform(d,
                    Matrix.CreateFromAxisAngle(r_hat,
                        -(float)gameTime.ElapsedGameTime.TotalMilliseconds * rotaterate));
                u_hat = Vector3.Transform(u_hat,
                    Matrix.CreateFromAxisAngle(r_hat,
                        -(float)gameTime.ElapsedGameTime.TotalMilliseconds * rotaterate));
            }

            // Roll turns only the up vector about the viewing direction, so the point being looked
            // at stays put.
            if (keyboardState.IsKeyDown(Keys.Q))
            {
                u_hat = Vector3.Transform(u_hat,
                    Matrix.CreateFromAxisAngle(d_hat,
                        (float)gameTime.ElapsedGameTime.TotalMilliseconds * rotaterate));
            }

            if (keyboardState.IsKeyDown(Keys.E))
            {
                u_hat = Vector3.Transform(u_hat,
                    Matrix.CreateFromAxisAngle(d_hat,
                        -(float)gameTime.ElapsedGameTime.TotalMilliseconds * rotaterate));
            }

            if (keyboardState.IsKeyDown(Keys.Up) && d.Length() > zoomrate)
            {
                // The camera stops within zoomrate of the target rather than stepping past it.
                d -= d_hat * zoomrate;
            }

            if (keyboardState.IsKeyDown(Keys.Down))
            {
                d += d_hat * zoomrate;
            }

            cameraPosition = cameraTarget - d;
            cameraUpVector = u_hat;

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.DarkSeaGreen);
            // All spheres share the radius a and one view and projection; the projection has a
            // 45-degree field of view and draws what lies 1 to 10000 units from the camera.
            for (int i = 0; i < n; i++)
            {
                DrawModel(sphere,
                    particles[i].r,
                    a,
                    Matrix.CreateLookAt(cameraPosition,
                        cameraTarget,
                        cameraUpVector),
                    Matrix.CreatePerspectiveFieldOfView(
                        MathHelper.ToRadians(45f),
                        aspectRatio,
                        1, 10000));
            }
            base.Draw(gameTime);
        }

        private void DrawModel(Model model, Vector3 position, float scale, Matrix viewMatrix, Matrix projectionMatrix)
        {
            Matrix world;
            foreach (ModelMesh mesh in model.Meshes)
            {
                // Scale comes before translation, so the model is sized about its own origin and
                // then moved to the particle.
                world = Matrix.CreateScale(scale) * Matrix.CreateTranslation(position);
                // Each effect is cast to BasicEffect, so a model using another effect type throws
                // here.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.Projection = projectionMatrix;
                    effect.View = viewMatrix;
                    effect.World = world;
                    effect.TextureEnabled = true;
                }
                mesh.Draw();
            }
        }
    }
}
