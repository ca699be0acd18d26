using System;
using System.Linq;

namespace InjectTouchInputTest
{
    /// <summary>
    /// Only the zero value is defined.
    /// </summary>
    public enum TouchFlags
    {
        NONE = 0x00000000   //Default
    };

    public enum PointerButtonChangeType
    {
	/// <summary>
	/// Values are implicit, 0 to 10: FIRSTBUTTON_DOWN is 1 and THIRDBUTTON_UP is 6. Reordering
	/// members changes these numbers.
	/// </summary>
	NONE,

	/// <summary>
	/// The first button of a pointer was pressed. This is generally thefirst button on a mouse, a pen in contact 
	/// with a tablet or pen input device, or the only contact of a single-touch touch input device with a touch surface.
	/// </summary>
	FIRSTBUTTON_DOWN,
	/// <summary>
	/// The first button of a pointer was released. This is generally the first button on a mouse, a pen in contact 
	/// with a tablet or pen input device, or the only contact of a single-touch touch input device with a touch surface.
	/// </summary>
	FIRSTBUTTON_UP,
	/// <summary>
	/// The second button of a pointer was pressed. This is generally the second button on a mouse, a pen barrel button, or the first additional contact of a multi-touch device with a touch surface.
	/// </summary>
	SECONDBUTTON_DOWN,
	/// <summary>
	/// The second button of a pointer was released. This is generally the second button on a mouse, a pen barrel button, or the first additional contact of a multi-touch device with a touch surface.
	/// </summary>
	SECONDBUTTON_UP,
	/// <summary>
	/// The third button of a pointer was pressed. This is generally the middle button of a three-button mouse, or the second additional contact of a multi-touch device with a touch surface.
	/// </summary>
	THIRDBUTTON_DOWN,
	/// <summary>
	/// The third button of a pointer was released. This is generally the middle button of a three-button mouse, or the second additional contact of a multi-touch device with a touch surface.
	/// </summary>
	THIRDBUTTON_UP,
	/// <summary>
	/// The fourth button of a pointer was pressed. This is generally the first extended button on a mouse, or the third additional contact of a multi-touch device with a touch surface.
	/// </summary>
	FOURTHBUTTON_DOWN,
	/// <summary>
	/// The fourth button of a pointer was released. This is generally the first extended button on a mouse, or the third additional contact of a multi-touch device with a touch surface.
	/// </summary>
	FOURTHBUTTON_UP,
	/// <summary>
	/// The fifth button of a pointer was pressed. This is generally the second extended button on a mouse, or the fourth additional contact of a multi-touch device with a touch surface.
	/// </summary>
	FIFTHBUTTON_DOWN,
	/// <summary>
	/// The fifth button of a pointer was released. This is generally the second extended button on a mouse, or the fourth additional contact of a multi-touch device with a touch surface.
	/// </summary>
	FIFTHBUTTON_UP
    };

    /// <summary>
    /// Specifies the identifier for the pointer.
    /// </summary>
    /// <remarks>
    /// These flags can be combined to define multiple Boolean properties for the pointer.
    /// </remarks>
    public enum PointerFlags
    {
	/// <summary>
	/// Combine with bitwise or, e.g. DOWN | INRANGE | INCONTACT = 0x00010006. There is no Flags
	/// attribute, so ToString on a combination prints the number.
	/// </summary>
	NONE = 0x00000000, // Default
	/// <summary>
	/// A new pointer has been detected.
	/// </summary>
	NEW = 0x00000001,
	/// <summary>
	/// The pointer has not departed the hover detection range.
	/// </summary>
	INRANGE = 0x00000002,
	/// <summary>
	/// The pointer has not departed the contact area (for a PT_TOUCH pointer) or has not experienced a contact state change (for pointer types other than PT_TOUCH).
	/// </summary>
	INCONTACT = 0x00000004,
	/// <summary>
	/// The first button has been pressed. This is generally the first button on a mouse, a pen in contact with a tablet or pen-input device, or the only contact of a single-touch input device with a touch surface.
	/// </summary>
	FIRSTBUTTON = 0x00000010,
	/// <summary>
	/// The second button has been pressed. This is generally the second button on a mouse, a pen barrel button, or the first additional contact of a multi-touch device with a touch surface.
	/// </summary>
	SECONDBUTTON = 0x00000020,
	/// <summary>
	/// The third button has been pressed. This is generally the middle button of a three-button mouse, or the second additional contact of a multi-touch device with a touch surface.
	/// </summary>
	THIRDBUTTON = 0x00000040,
	/// <summary>
	/// The fourth and fifth buttons have been pressed. This is generally the extended buttons on a mouse, or the third and subsequent additional contacts of a multi-touch device with a touch surface.
	/// </summary>
	OTHERBUTTON = 0x00000080,
	/// <summary>
	/// This pointer is the sole contact in a multiple-contact interaction. This can be used to determine which contact can be used as a mouse replacement or which contact is the primary contact for which to display interaction-related information.
	/// </summary>
	PRIMARY = 0x00000100,
	/// <summary>
	/// This pointer is a confirmed contact with a touch surface. This flag is normally set for all contacts.
	/// </summary>
	CONFIDENCE = 0x00000200,
	/// <summary>
	/// This pointer input has transitioned to the out-of-contact state and will no longer register as a pointer input.
	/// </summary>
	CANCELLED = 0x00000400,
	/// <summary>
	/// The pointer transitions from no buttons pressed to one or more buttons pressed.
	/// </summary>
	DOWN = 0x00010000,
	/// <summary>
	/// The button state for this pointer continues to transition between one or more buttons being pressed.
	/// </summary>
	UPDATE = 0x00020000,
	/// <summary>
	/// The pointer transitions from one or more buttons pressed to no buttons pressed.
	/// </summary>
	UP = 0x00040000,
	/// <summary>
	/// A vertical wheel has been rotated.
	/// </summary>
	WHEEL = 0x00080000,
	/// <summary>
	/// A horizontal wheel has been rotated.
	/// </summary>
	HWHEEL = 0x00100000
    };

    /// <summary>
    /// Specifies whether and how tactile feedback is provided when a user interacts with the device.
    /// </summary>
    public enum TouchFeedback
    {
	/// <summary>
	/// Numbering starts at 1, so default(TouchFeedback), which is 0, has no name.
	/// </summary>
	DEFAULT = 0x00000001,    // This is the default. Tactile feedback in response to contact with the device is provided if the device has tactile feedback enabled in the device settings.
	INDIRECT = 0x00000002,    // Indirect tactile feedback is provided in response to this touch input, regardless of whether the device has tactile feedback enabled in the device settings.
	NONE = 0x00000003    // No tactile feedback is provided in response to this touch input, regardless of whether the device has tactile feedback enabled in the device settings.
    };

    /// <summary>
    /// Indicates which of the optional fields of a touch structure contains valid data: contact area and orientation, or pressure.
    /// </summary>
    /// <remarks>
    /// These values can be combined to indicate that either, or both, of the fields are valid.
    /// e.g. all three fields: TouchMask.CONTACTAREA | TouchMask.ORIENTATION | TouchMask.PRESSURE
    /// </remarks>
    public enum TouchMask
    {
	/// <summary>
	/// All three fields together give 0x7.
	/// </summary>
	NONE = 0x00000000,	// Default - none of the optional fields are valid
	CONTACTAREA = 0x00000001,	// The rcContact and rcContactRaw fields are valid
	ORIENTATION = 0x00000002,	// The orientation field is valid
	PRESSURE = 0x00000004	// The pressure field is valid
    };

    public enum PointerInputType : int
    {
        /// <summary>
        /// Starts at 1; an unset field holds 0, which matches no member.
        /// </summary>
        POINTER = 0x00000001,
        TOUCH = 0x00000002,
        PEN = 0x00000003,
        MOUSE = 0x00000004,
        TOUCHPAD = 0x00000005
    };
}
