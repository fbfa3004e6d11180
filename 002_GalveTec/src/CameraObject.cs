/*
 * Keeps one camera's position, orientation, view and projection matrices and view frustum. Init
 * must run first, because it stores the graphics device whose aspect ratio every projection uses
 * and builds the first projection. Each frame the caller places and turns the camera, either with
 * CalculateCamPosition for the spring-smoothed follow camera or with the free-camera methods. It
 * then calls Update, which rebuilds the view matrix from the mode flags and the frustum from view
 * times projection. followAircraft and insideAircraft choose which fields drive the view, and the
 * head vectors and aircraft position are written from outside.
 */
#region USING Statements
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion
namespace GalveTec
{
    public class CameraObject
    {
        GraphicsDevice device;

        /// <summary>
        /// World position of the aircraft; the follow camera orbits it and, outside the cockpit,
        /// looks straight at it.
        /// </summary>
        public Vector3 aircraftPosition = Vector3.Zero;
        public Vector3 aircraftDirection = Vector3.UnitX;
        public Vector3 headPosition = new Vector3(0, 0, 0);
        public Vector3 headLookAt = new Vector3(0, 0, 0);
        public Vector3 headUp = new Vector3(0, 0, 0);
        public Vector3 headRight = new Vector3(0, 0, 0);
        
        /// <summary>
        /// Desired follow distance; CalculateCamPosition raises it to 1 if it is smaller, and
        /// CamActualDist then chases it through the spring.
        /// </summary>
        public float aircraftDistance = (float)2.0;     

        public bool followAircraft = false;
        public bool insideAircraft = false;
        public bool freeCamLookAtAircraft = false;

        /// <summary>
        /// Target yaw (AircraftY) and pitch (AircraftZ) offsets in degrees for the follow camera;
        /// in the cockpit view the yaw target is used negated.
        /// </summary>
        public float AircraftY = 0.0f;
        public float AircraftZ = 0.0f;

        public Vector3 cameraRight = new Vector3();
        /// <summary>
        /// Free-camera turn amounts in degrees, applied to the current direction on each
        /// CalculateOrientationForFreeCam call that has no new look-at point.
        /// </summary>
        public float yaw = 0.0f;
        public float pitch = 0.0f;
        public float roll = 0.0f;

        public Vector3 cameraPosition = new Vector3(5408, 50, -3650);
        private Vector3 cameraPositionAdd = new Vector3(0, 0, 0);

        public Vector3 cameraLookAt = new Vector3((float)0, (float)-0.25, -1);
        public Vector3 cameraLookAtPoint = new Vector3((float)0, (float)-0.25, -1);
        public Vector3 cameraLookAtDirection = new Vector3((float)0, (float)-0.25, -1);
        
        public Vector3 cameraUp = new Vector3(0, 1, 0);
        public Matrix cameraProjectionMatrix;
        public Matrix cameraViewMatrix;
        /// <summary>
        /// Degrees taken off the 45 degree field of view when the free camera picks a new look-at
        /// point; a zoom of 5 gives 40 degrees.
        /// </summary>
        public float zoom = 0.0f;
        public float orthoSize = 1.0f;

        float CamActualY = 0.0f;
        float CamActualZ = 0.0f;
        float CamActualDist = (float)2.0;

        float CamAccelerationY = 0.0f;
        float CamAccelerationZ = 0.0f;
        float CamAccelerationDist = (float)0.0;

        float CamSpeedY = 0.0f;
        float CamSpeedZ = 0.0f;
        float CamSpeedDist = 0.0f;
        
        float camSpringForce = (float)0.25;
        float camDamping = (float)0.3;


        BoundingFrustum frustrum;

        public CameraObject()
        {
        }

        /// <summary>
        /// Stores the device and builds a first view, then a projection: either a 45 degree
        /// perspective from 0.1 to 5500, or a 5 by 5 orthographic box covering depths 5000 to
        /// 15000.
        /// </summary>
        public void Init(GraphicsDevice dev,bool perspective)
        {
            device  = dev;
            CalcViewMatrix(!perspective,false,Vector3.Up);
            if (perspective)
            {
                cameraProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), device.Viewport.AspectRatio, 0.1f, 5500);
            }
            else
            {
                orthoSize = 5.0f;

                cameraProjectionMatrix = Matrix.CreateOrthographic(orthoSize,orthoSize,5000,15000);
            }
        }

        /// <summary>
        /// Levels 1 to 3 set the orthographic size to 1.1, 20 or 100 units, and any other level
        /// keeps the current size. The projection is rebuilt as orthographic either way.
        /// </summary>
        public void SetShadowLevel(int level)
        {
            // ----------------------
            // Shadow Quality Levels
            switch (level)
            {
                case 1:
                    orthoSize = (float)1.1f;
                    break;
                case 2:
                    orthoSize = (float)20.0f;
                    break;
                case 3:
                    orthoSize = (float)100.0f;
                    break;

            }
            cameraProjectionMatrix = Matrix.CreateOrthographic(orthoSize, orthoSize, 5000, 15000);
        }

        /// <summary>
        /// Builds the view for one of four cases: look at cameraLookAt directly, look from the head
        /// vectors in the cockpit, chase the aircraft with world up, or look freely along
        /// cameraLookAtDirection.
        /// </summary>
        private void CalcViewMatrix(bool directLookAt,bool freeCam, Vector3 vOrtoCameraRight)
        {
            if (directLookAt)
            {
                // The up vector is the cross product of the passed vector with the normalized look
                // direction, so the two must not be parallel or it comes out zero.
                Vector3 lookAtDir = cameraLookAt - cameraPosition;
                lookAtDir.Normalize();
                Vector3 direction = Vector3.Cross(vOrtoCameraRight,lookAtDir);
                
                cameraViewMatrix = Matrix.CreateLookAt(cameraPosition, cameraLookAt, direction);
            }
            else
            {
                if (followAircraft)
                {
                    if (insideAircraft)
                    {
                        cameraPosition = this.headPosition;
                        cameraLookAtDirection = headLookAt;
                        cameraRight = headRight;
                        cameraUp = headUp;

                        cameraViewMatrix = Matrix.CreateLookAt(headPosition, headPosition+headLookAt, headUp);
                    }
                    else
                    {
                        cameraUp = Vector3.UnitY;
                        cameraRight = Vector3.Normalize(Vector3.Cross(headLookAt, headUp));
                        cameraViewMatrix = Matrix.CreateLookAt(cameraPosition, aircraftPosition, Vector3.UnitY);
                    }
                }
                else
                {
                    cameraLookAtPoint = cameraPosition + cameraLookAtDirection;                    
                    cameraViewMatrix = Matrix.CreateLookAt(cameraPosition, cameraLookAtPoint, cameraUp);
                }
            }
        }

        public void AddToPosition(float x, float y, float z)
        {
            cameraPositionAdd.X = x;
            cameraPositionAdd.Y = y;
            cameraPositionAdd.Z = z;
        }

        /// <summary>
        /// Moves along the camera's own axes, so it should follow any orientation change in the
        /// same frame. The stored offsets persist: AddToPosition(0, 0, 2) followed by three calls
        /// moves the camera 6 units forward.
        /// </summary>
        public void CalculatePositionForFreeCam()
        {
            cameraPosition = cameraPosition + cameraRight * cameraPositionAdd.X + cameraUp * cameraPositionAdd.Y + cameraLookAtDirection * cameraPositionAdd.Z;
        }

        /// <summary>
        /// The dot product of the unit aircraft-to-camera vector with up is the sine of the
        /// camera's elevation, so the 0.9 limit stops raising beyond about 64 degrees above the
        /// aircraft, and -0.9 stops lowering as far below it.
        /// </summary>
        public bool CheckCameraHeightAdjustPossible(bool up)
        {
            bool possible = true;
            Vector3 aircraftCamDirection = Vector3.Normalize(cameraPosition - aircraftPosition);
            float horizonLine = Vector3.Dot(aircraftCamDirection, Vector3.UnitY);
            if (up)
            {
                if (horizonLine > 0.9f)
                    possible = false;
            }
            else
            {
                if (horizonLine < -0.9f)
                    possible = false;
            }

            return possible;


        }

        /// <summary>
        /// With a new look-at point, it rebuilds the perspective from zoom and returns false,
        /// leaving the orientation unchanged, when that point lies within 1 unit of the camera.
        /// Without one, it turns the current direction by yaw about cameraUp, then by pitch about
        /// the recomputed right vector.
        /// </summary>
        public bool CalculateOrientationForFreeCam(bool useNewLookAt,Vector3 newLookAt)
        {
            bool lookAtSuccessful = true;
            if (useNewLookAt)
            {
                cameraProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f - zoom), device.Viewport.AspectRatio, 0.1f, 5500);
                Vector3 lookAtDistVector = newLookAt - cameraPosition;
                float distance = lookAtDistVector.Length();
                if (distance > 1.0f)
                {
                    cameraLookAtPoint = newLookAt;                    
                    cameraLookAtDirection = Vector3.Normalize(cameraLookAtPoint - cameraPosition);
                    if (cameraLookAtDirection == Vector3.UnitY)
                    {
                        cameraRight = Vector3.UnitX;
                    }
                    else
                    {
                        cameraRight = Vector3.Normalize(Vector3.Cross(cameraLookAtDirection, Vector3.UnitY));
                    }

                    cameraUp = Vector3.Normalize(Vector3.Cross(cameraRight, cameraLookAtDirection));
                }
                else
                {
                    lookAtSuccessful = false;
                }
            }
            else
            {
                // yaw and pitch act as rates per call: with yaw at 2, every call turns the view
                // another 2 degrees until yaw is changed.
                cameraLookAtDirection = Vector3.Normalize(Vector3.Transform(cameraLookAtDirection, Matrix.CreateFromAxisAngle(cameraUp, MathHelper.ToRadians(yaw))));
                
                if (cameraLookAtDirection == Vector3.UnitY)
                {
                    cameraRight = Vector3.UnitX;
                }
                else
                {
                    cameraRight = Vector3.Normalize(Vector3.Cross(cameraLookAtDirection, Vector3.UnitY));
                }

                cameraLookAtDirection = Vector3.Normalize(Vector3.Transform(cameraLookAtDirection, Matrix.CreateFromAxisAngle(cameraRight, MathHelper.ToRadians(pitch))));

                if (cameraLookAtDirection == Vector3.UnitY)
                {
                    cameraRight = Vector3.UnitX;
                }
                else
                {
                    cameraRight = Vector3.Normalize(Vector3.Cross(cameraLookAtDirection, Vector3.UnitY));
                }

                cameraUp = Vector3.Normalize(Vector3.Cross(cameraRight, cameraLookAtDirection));
            }

            return lookAtSuccessful;
        }


        public void AddYaw(float f)
        {
            yaw += f;
        }

        public void AddPitch(float f)
        {
            pitch += f;
        }

        public void SetYaw(float f)
        {
            yaw = f;
        }

        public void SetPitch(float f)
        {
            pitch = f;
        }

        public void AddRoll(float f)
        {
            roll += f;
        }

        
        /// <summary>
        /// Call after the frame's position and orientation are set, so the frustum matches the view
        /// that is drawn.
        /// </summary>
        public void Update(bool directLookAt,bool freeCam, Vector3 vOrtoCameraRight)
        {
            CalcViewMatrix(directLookAt, freeCam, vOrtoCameraRight);
            frustrum = new BoundingFrustum(cameraViewMatrix * cameraProjectionMatrix);
        }

        
        
        public void ResetZoom()
        {
            cameraProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f - 0), device.Viewport.AspectRatio, 0.1f, 5500);
            zoom = 0.0f;
        }


        /// <summary>
        /// Advances the follow camera one step of a damped spring and places it. When
        /// followAircraft is false it only clamps the distance.
        /// </summary>
        public void CalculateCamPosition(Quaternion AircraftOrientation)
        {
            if (aircraftDistance < 1.0f)
                aircraftDistance = 1.0f;

            if (followAircraft)
            {
                
                if (insideAircraft)
                {
                    CamAccelerationY = (-AircraftY - CamActualY) * camSpringForce;
                    CamAccelerationZ = (AircraftZ - CamActualZ) * camSpringForce;
                }
                else
                {
                    CamAccelerationY = (AircraftY - CamActualY) * camSpringForce;
                    CamAccelerationZ = (AircraftZ - CamActualZ) * camSpringForce;
                }

                // For each axis, acceleration = (target - actual) * 0.25, velocity = (velocity +
                // acceleration) * 0.3, and actual += velocity. From actual 0, velocity 0 and
                // target 10, the first step gives 2.5, 0.75 and 0.75; the next gives 2.3125,
                // 0.91875 and 1.66875.
                CamAccelerationDist = (aircraftDistance - CamActualDist) * camSpringForce;

                CamSpeedY = CamSpeedY + CamAccelerationY;
                CamSpeedZ = CamSpeedZ + CamAccelerationZ;
                CamSpeedDist = CamSpeedDist + CamAccelerationDist;

                CamSpeedY = CamSpeedY * camDamping;
                CamSpeedZ = CamSpeedZ * camDamping;
                CamSpeedDist = CamSpeedDist * camDamping;



                CamActualY = CamActualY + CamSpeedY;
                CamActualZ = CamActualZ + CamSpeedZ;
                CamActualDist = CamActualDist + CamSpeedDist;






                // Turns the base heading by the smoothed yaw about world Y, then tilts it by the
                // smoothed pitch about the horizontal axis perpendicular to it.
                Vector3 newLookAtDir = Vector3.Transform(aircraftDirection, Matrix.CreateRotationY(MathHelper.ToRadians(CamActualY)));
                Vector3 newLookAtDirCross = Vector3.Normalize(Vector3.Cross(newLookAtDir, Vector3.Up));
                newLookAtDir = Vector3.Transform(newLookAtDir, Matrix.CreateFromAxisAngle(newLookAtDirCross, MathHelper.ToRadians(CamActualZ)));
                cameraLookAtDirection = newLookAtDir;
                if (!insideAircraft)
                {
                    cameraPosition = aircraftPosition - newLookAtDir * CamActualDist;

                    cameraLookAt = aircraftPosition;
                }
                else
                {
                    cameraPosition = headPosition; 
                    // The head vectors are rotated in place, so the result builds on whatever they
                    // held before this call.
                    headLookAt = Vector3.Transform(headLookAt, Matrix.CreateFromAxisAngle(headUp, MathHelper.ToRadians(CamActualY)));
                    headRight = Vector3.Transform(headRight, Matrix.CreateFromAxisAngle(headUp, MathHelper.ToRadians(CamActualY)));
                    headLookAt = Vector3.Transform(headLookAt, Matrix.CreateFromAxisAngle(headRight, MathHelper.ToRadians(CamActualZ)));
                    headUp = Vector3.Transform(headUp, Matrix.CreateFromAxisAngle(headRight, MathHelper.ToRadians(CamActualZ)));
                }
            }
        }



        public void SetFreeLookAt()
        {
            cameraLookAt.X = 0.0f;
            cameraLookAt.Y = 0.0f;
            cameraLookAt.Z = -1.0f;
        }

        /// <summary>
        /// Shifting the smoothed yaw by a full turn leaves the rotation unchanged but changes the
        /// gap the spring closes. For actual 350 and target 10 the spring would swing through -340
        /// degrees; after subtracting 360, actual is -10 and the gap is 20.
        /// </summary>
        public void AdjustDynamicCamMovement(bool AddFullCircle)
        {
            if (AddFullCircle)
            {
                CamActualY = CamActualY + 360;
            }
            else
            {
                CamActualY = CamActualY - 360;
            }

        }


        /// <summary>
        /// Tests a sphere against the frustum from the last Update and counts it as visible unless
        /// it is wholly outside. Before the first Update the frustum is null, so everything counts
        /// as visible.
        /// </summary>
        public bool IsInViewingFrustrum(Vector3 position, float radius)
        {
            bool b = true;

            if (frustrum != null)
            {
                BoundingSphere bS = new BoundingSphere(position, radius);
                ContainmentType cT = frustrum.Contains(bS);

                if (cT == ContainmentType.Disjoint)
                    b = false;
            }

            return b;


           
        }
    }
}
