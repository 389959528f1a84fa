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
    /// This is the main type for your game
    /// </summary>
    public class VisualA3R : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Model sphere;
        float aspectRatio;
        /// <summary>
        /// Rotation rate is in radians per millisecond of elapsed time: 0.05 degrees per ms, or 50
        /// degrees per second whatever the frame rate.
        /// </summary>
        float rotaterate = MathHelper.ToRadians(0.05f);
        /// <summary>
        /// The zoom step is applied once per frame and is not scaled by time. At 60 frames per
        /// second it moves 120 units per second.
        /// </summary>
        float zoomrate = 2f;
        Vector3 cameraPosition = new Vector3(150f, 0f, 0f);
        Vector3 cameraTarget = new Vector3(0f, 0f, 0f);
        Vector3 cameraUpVector = Vector3.Up;
        particle[] particles;
        float a;
        int n;

        public VisualA3R()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.IsFullScreen = false;
            graphics.PreferredBackBufferWidth = 1600;
            graphics.PreferredBackBufferHeight = 900;
            Content.RootDirectory = "Content";
            particles = A3RHelper.LoadA3R("test100.a3r");
            // Every sphere is drawn with the first particle's radius, so the file must hold at
            // least one particle or this line throws.
            a = (float)particles[0].a;
            n = particles.Length;
            for (int i = 0; i < n; i++)
            {
                cameraTarget += particles[i].r;
            }
            // The camera target is the mean of all particle positions, and it stays fixed after
            // this.
            cameraTarget /= n;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            sphere = Content.Load<Model>("Models\\sphere");
            // The aspect ratio is read once at load time, about 1.78 for the 1600x900 back buffer.
            aspectRatio = graphics.GraphicsDevice.Viewport.AspectRatio;
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as gathering input and moving the camera.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            KeyboardState keystate = Keyboard.GetState();
            // Allows the game to exit
            if (keystate.IsKeyDown(Keys.Escape))
                this.Exit();
            


            Vector3 toward = cameraTarget - cameraPosition;
            Vector3 toward_unit = toward;
            toward_unit.Normalize();
            Vector3 upper = cameraUpVector;
            // The axes are taken from the orientation at the start of the frame. Keys held
            // together all rotate about these same axes.
            Vector3 right = Vector3.Cross(toward_unit, upper);

            // rotate about the vertical axis of the camera
            if (keystate.IsKeyDown(Keys.Right) || keystate.IsKeyDown(Keys.D))
                toward = Vector3.Transform(toward, Matrix.CreateFromAxisAngle(upper, -(float)gameTime.ElapsedGameTime.TotalMilliseconds * rotaterate));
            if (keystate.IsKeyDown(Keys.Left) || keystate.IsKeyDown(Keys.A))
                toward = Vector3.Transform(toward, Matrix.CreateFromAxisAngle(upper, (float)gameTime.ElapsedGameTime.TotalMilliseconds * rotaterate));

            // rotate  about the horizonal axis of the camera
            if (keystate.IsKeyDown(Keys.W))
            {
                toward = Vector3.Transform(toward, Matrix.CreateFromAxisAngle(right, (float)gameTime.ElapsedGameTime.TotalMilliseconds * rotaterate));
                // The view direction and the up vector turn about the same axis, so the angle
                // between them is kept.
                upper = Vector3.Transform(upper, Matrix.CreateFromAxisAngle(right, (float)gameTime.ElapsedGameTime.TotalMilliseconds * rotaterate));

            }
            if (keystate.IsKeyDown(Keys.S))
            {
                toward = Vector3.Transform(toward, Matrix.CreateFromAxisAngle(right, -(float)gameTime.ElapsedGameTime.TotalMilliseconds * rotaterate));
                upper = Vector3.Transform(upper, Matrix.CreateFromAxisAngle(right, -(float)gameTime.ElapsedGameTime.TotalMilliseconds * rotaterate));
            }

            // rotate about towards axis of the camera
            if (keystate.IsKeyDown(Keys.Q))
                upper = Vector3.Transform(upper, Matrix.CreateFromAxisAngle(toward_unit, (float)gameTime.ElapsedGameTime.TotalMilliseconds * rotaterate));
            if (keystate.IsKeyDown(Keys.E))
                upper = Vector3.Transform(upper, Matrix.CreateFromAxisAngle(toward_unit, -(float)gameTime.ElapsedGameTime.TotalMilliseconds * rotaterate));

            // move the camera forward and backward
            if (keystate.IsKeyDown(Keys.Up) && toward.Length() > zoomrate)
                toward -= zoomrate * toward_unit;
            if (keystate.IsKeyDown(Keys.Down))
                toward += zoomrate * toward_unit;

            // Only the offset from the target changes, so the camera always orbits the particles'
            // centre.
            cameraPosition = cameraTarget - toward;
            cameraUpVector = upper;

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.DarkSeaGreen);


            for (int i = 0; i < n; i++)
            {
                // Spheres nearer than 1 unit or farther than 10000 units from the camera are
                // clipped.
                DrawModel(sphere, particles[i].r, a, Matrix.CreateLookAt(cameraPosition,cameraTarget,cameraUpVector), Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1f, 10000f));
            }

            base.Draw(gameTime);
        }

        private void DrawModel(Model model,Vector3 position, float scale, Matrix viewMatrix, Matrix projectionMatrix)
        {
            BasicEffect e;
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    // Every effect in the sphere model must be a BasicEffect, or this cast throws.
                    e = (BasicEffect)effect;
                    e.EnableDefaultLighting();
                    e.Projection = projectionMatrix;
                    e.View = viewMatrix;
                    // Scaling comes before translation so the sphere grows about its own centre;
                    // the other order would also scale the position.
                    e.World = Matrix.CreateScale(scale) * Matrix.CreateTranslation(position);
                    e.TextureEnabled= true;
                }
                mesh.Draw();
            }

        }
    }
}
