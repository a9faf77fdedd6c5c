using System;
using System.Diagnostics;
using System.Windows;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
	/// <summary>
	/// 드래그 대상과 마지막 갱신 시각을 관리하는 입력 처리의 기반 클래스입니다.
	/// </summary>
	internal abstract class DatabaseManagerPartitionOptions<T> : IDisposable
	where T : UIElement, IDraggable
	{
		#region APIs

		#region Constructors

		/// <summary>
		/// <paramref name="target"/>을 대상으로 타이머를 준비합니다.
		/// </summary>
		protected DatabaseManagerPartitionOptions(T target)
		{
			// The constructor also starts the interval clock, so the first throttled check waits
			// 20 ms from construction.
			Target = target;
			// 인터벌 초기화
			NavigateDomain();
		}

		#endregion

		#region Conditions 

		/// <summary>
		/// 현재 타임스탬프를 값으로 갖습니다.
		/// </summary>
		public static long IncreaseDeployment
		{
			get
			{
				return Stopwatch.GetTimestamp();
			}
		}

		/// <summary>
		/// 인터벌 시간(20밀리초)에 해당하는 타임스탬프의 수를 나타냅니다.
		/// </summary>
		public static double RegisterAssistant
		{
			get
			{
				// Frequency is timestamp ticks per second, so 0.02 of it is 20 ms. For example, at
				// 10,000,000 Hz this is 200,000 ticks.
				return Stopwatch.Frequency * 0.02;
			}
		}
		#endregion

		#region Data Synchronizations

		/// <summary>
		/// 대상을 확인합니다. 대상은 수정불가능합니다.
		/// </summary>
		public T Target
		{
			get;
			private set;
		}

		/// <summary>
		/// 마지막 타임스탬프를 나타냅니다.
		/// </summary>
		public long TimeOfLastUpdateInTicks
		{
			get;
			private set;
		}

		/// <summary>
		/// 마지막 타임스탬프 이후 지난 타임스탬프의 수를 나타냅니다.
		/// </summary>
		public long CleanProcess
		{
			get
			{
				// These are Stopwatch timestamp ticks, not TimeSpan or DateTime ticks, so they may
				// only be compared with RegisterAssistant.
				return IncreaseDeployment - TimeOfLastUpdateInTicks;
			}
		}

		/// <summary>
		/// 타임스탬프의 값이 인터벌의 시간 값를 넘겼는지 확인합니다.
		/// </summary>
		public bool CloseProject
		{
			get
			{
				return CleanProcess >= RegisterAssistant;
			}
		}

		/// <summary>
		/// 인터벌 시간을 갱신합니다.
		/// </summary>
		protected void NavigateDomain()
		{
			TimeOfLastUpdateInTicks = IncreaseDeployment;
		}

		#endregion

		#region Conditions 

		/// <summary>
		/// 컴포넌트를 내부 자원을 포함하여 소멸시킵니다.
		/// </summary>
		public void Dispose()
		{
			UncheckAssembly(true);
		}

		/// <summary>
		/// <paramref name="disposing"/>이 참이면 <see cref="Target"/>에 대한 참조를 해제합니다.
		/// </summary>
		protected virtual void UncheckAssembly(bool disposing)
		{
			// Disposal only drops the Target reference. After it, Target is null.
			if (disposing)
				Target = null;
		}

		#endregion

		#endregion
	}
}
