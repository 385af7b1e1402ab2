using UnityEngine;

/// <summary>
/// IDT_Enums - holds the enumerations that are global to all scripts and do not change during run time.
/// </summary>
public class IDT_Enums
{
    /// <summary>
    /// Enum that denote instancing (when renderer's material is sharedMaterial or when renderer's material is material).
    /// </summary>
    public enum EMaterialInstance
    {
        /// <summary>
        /// Uses the material of the renderer.
        /// </summary>
        INSTANCE = 0,
        
        /// <summary>
        /// Uses the sharedMaterial of the renderer.
        /// </summary>
        SHARED
    };
    
    /// <summary>
    /// Enum that denote the anchor point of a mesh.
    /// </summary>
    public enum EMeshAnchor
    {
        /// <summary>
        /// Center anchor.
        /// </summary>
        CENTER,
        
        /// <summary>
        /// Top left anchor.
        /// </summary>
        TOP_LEFT,
        
        /// <summary>
        /// Top middle anchor.
        /// </summary>
        TOP_MIDDLE,
        
        /// <summary>
        /// Top right anchor.
        /// </summary>
        TOP_RIGHT,
        
        /// <summary>
        /// Middle left anchor.
        /// </summary>
        MIDDLE_LEFT,
        
        /// <summary>
        /// Middle right anchor.
        /// </summary>
        MIDDLE_RIGHT,
        
        /// <summary>
        /// Bottom left anchor.
        /// </summary>
        BOTTOM_LEFT,
        
        /// <summary>
        /// Bottom middle anchor.
        /// </summary>
        BOTTOM_MIDDLE,
        
        /// <summary>
        /// Bottom right anchor.
        /// </summary>
        BOTTOM_RIGHT
    };
    
    /// <summary>
    /// Enum used by the custom editor to display a nice banner indicating a pertinent message to the user.
    /// </summary>
    public enum ENoteType
    {
        /// <summary>
        /// No note at all.
        /// </summary>
        NONE = 0,
        
        /// <summary>
        /// Info icon.
        /// </summary>
        INFO,
        
        /// <summary>
        /// Warning icon.
        /// </summary>
        WARNING,
        
        /// <summary>
        /// Error icon.
        /// </summary>
        ERROR
    };
    
    /// <summary>
    /// Enum indicating the type of mapping for the points along the rider's path.
    /// </summary>
    public enum ERNSMapping
    {
        /// <summary>
        /// A number in the range of 0 to 1 that denotes a point along the entire spline.
        /// </summary>
        CONTINUOUS = 0,
        
        /// <summary>
        /// A natural number that denotes a point along a section of the spline.
        /// <remarks>For a spline with two sections, it'll govern the first section's points from 0 to 1, and the second section's points from 1 to 2.</remarks>
        /// </summary>
        SECTIONS
    };
    
    /// <summary>
    /// Enum that denotes the various states of the spline rider.
    /// </summary>
    public enum ERNSRiderState
    {
        /// <summary>
        /// The rider is currently playing i.e. it's traversing the path.
        /// </summary>
        PLAYING = 0,
        
        /// <summary>
        /// The rider is currently paused i.e. it has taken a break in the middle of it's journey along the path.
        /// </summary>
        PAUSED,
        
        /// <summary>
        /// The rider is stopped i.e. it's at point zero on the path and it's not moving.
        /// </summary>
        STOPPED
    };
    
    /// <summary>
    /// Enum indicating the flow control channel.
    /// </summary>
    public enum EShiftChannels
    {
        /// <summary>
        /// The control-channel that governs the perlin-noise flow of the material.
        /// </summary>
        TEXTURE = 0,
        
        /// <summary>
        /// The control-channel that governs the flow of UV coordinates on the material.
        /// </summary>
        UV
    };
    
    /// <summary>
    /// Enum indicating the UV channel on a mesh.
    /// </summary>
    public enum EUVChannel
    {
        /// <summary>
        /// The primary UV channel.
        /// </summary>
        UV = 0,
        
        /// <summary>
        /// The secondary UV channel.
        /// </summary>
        UV2
    };

    /// <summary>
    /// Enum indicating one of the 6 directions in world-space.
    /// </summary>
    public enum EWorldAxes
    {
        /// <summary>
        /// The positive x-axis.
        /// </summary>
        X_PLUS = 0,
        
        /// <summary>
        /// The negative x-axis.
        /// </summary>
        X_MINUS,
        
        /// <summary>
        /// The positive y-axis.
        /// </summary>
        Y_PLUS,

        /// <summary>
        /// The negative y-axis.
        /// </summary>
        Y_MINUS,
        
        /// <summary>
        /// The positive z-axis.
        /// </summary>
        Z_PLUS,

        /// <summary>
        /// The negative z-axis.
        /// </summary>
        Z_MINUS
    };
    
    /// <summary>
    /// Enum indicating a world-space plane, made up of two of the six directions at a time.
    /// </summary>
    public enum EWorldPlanes
    {
        /// <summary>
        /// The XY-plane.
        /// </summary>
        XY = 0,

        /// <summary>
        /// The XZ-plane.
        /// </summary>
        XZ,
        
        /// <summary>
        /// The YZ-plane.
        /// </summary>
        YZ
    };
}
