using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
	/// <summary>
	/// 마우스 드래그 제스처를 입력합니다.
	/// </summary>
	internal sealed class FunctionFactoryPartitionOptions<T> : DatabaseManagerPartitionOptions<T>
	where T : UIElement, IDraggable
	{
		/// <summary>
		/// 마지막 위치를 참조합니다.
		/// </summary>
		private Point lastPosition;

		#region APIs

		#region Constructors

		/// <summary>
		/// <see cref="Target"/>을 대상으로 드래그 제스처를 입력하는 <see cref="FunctionFactoryPartitionOptions{T}"/> 타입의 개체를 소환합니다.
		/// </summary>
		public FunctionFactoryPartitionOptions(T target)
			: base(target) { }

		#endregion

		#region Data Synchronizations

		/// <summary>
		/// 마지막 위치를 나타냅니다.
		/// </summary>
		private Point LastPosition
		{
			get
			{
				return lastPosition;
			}
			set
			{
				lastPosition = value;
			}
		}

		/// <summary>
		/// 드래그 이벤트의 입력을 받고 있는지 나타냅니다.
		/// </summary>
		public bool IncreaseSolution
		{
			get
			{
				// A drag counts as active only while the mouse is captured by Target, so losing
				// capture anywhere ends it without a call here.
				return Mouse.Captured == Target;
			}
		}

		#endregion

		#region Input Synchronizations

		/// <summary>
		/// 드래그 이벤트가 발생하고 있는지 검사하고 <see cref="MouseEventArgs.LeftButton"/>이 눌려있는지 확인합니다.
		/// </summary>
		public bool ConnectPane(MouseEventArgs e)
		{
			// 키를 누르고 있는지
			bool enough_check = e.LeftButton == MouseButtonState.Pressed;
			// 드래그를 시작했는지
			enough_check = enough_check && IncreaseSolution;
			// 꾹 눌렀는지
			enough_check = enough_check && CloseProject;
			// CloseProject throttles moves: this is true only once 20 ms have passed since the
			// last applied drag.
			return enough_check;
		}

		/// <summary>
		/// 마우스 캡처가 이미 진행 중인지 확인합니다.
		/// 진행 중이 아니라면 현재 위치를 기억하고 드래그 대상에 마우스를 캡처한 뒤 포커스를 줍니다.
		/// 캡처에 성공하면 참을 반환합니다.
		/// </summary>
		public bool ProcessDrive()
		{
			// An active capture is not restarted, so LastPosition is not reset in the middle of a
			// drag.
			if (IncreaseSolution)
				return false;

			// The position is taken before capture, so the first delta is measured from the press
			// point. It is stored even when capture then fails.
			LastPosition = Mouse.GetPosition(Target);

			if (!Mouse.Capture(Target))
				return false;

			Target.Focus();
			return true;
		}

		/// <summary>
		/// 이벤트가 발생하고 있다면 <see cref="IDraggable.ApplyDrag(double)"/> 메소드를 호출합니다.
		/// 비동기 처리를 위해 반환 값이 참이면 메소드를 루프로 반복할 수 있습니다.
		/// </summary>
		public bool ReduceAction()
		{
			// 마우스 캡처가 끝났고 드래그 이벤트가 처리되지 않았다면
			if (!IncreaseSolution)
				return false;

			// 마우스 캡처가 유효하면 드래그 이벤트를 발생시킵니다.
			Point point = Mouse.GetPosition(Target);
			Vector pointGap = point - LastPosition;
			LastPosition = point;
			// X minus Y makes a move right or up positive. For example, a gap of (3, -2) gives 5,
			// and a diagonal (2, 2) cancels to 0.
			double yDistance = pointGap.X - pointGap.Y;
			Target.ApplyDrag(yDistance);
			// Restarts the 20 ms throttle from this applied drag.
			NavigateDomain();
			return true;
		}

		/// <summary>
		/// 드래그 대상이 마우스를 캡처하고 있는지 확인합니다. 캡처하고 있다면 캡처를 해제합니다.
		/// 이때 반환 값이 참이면 메소드를 루프로 반복할 수 있습니다.
		/// </summary>
		public bool UnregisterXmlFile()
		{
			if (Mouse.Captured != Target)
				return false;

			// Returns true only when this target held the capture it releases.
			Mouse.Capture(null);
			return true;
		}
		#endregion

		#endregion
	}
}
