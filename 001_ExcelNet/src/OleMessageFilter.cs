using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace ExcelNet
{
  /// <summary>
  /// Программная обработка ошибок 'Вызов отклонен вызываемым'
  /// </summary>
  internal class OleMessageFilter : IOleMessageFilter
  {
    /// <summary>
    /// The filter is set per thread, so only COM calls made on the thread that called Register get
    /// retried.
    /// </summary>
    [DllImport("Ole32.dll")]
    private static extern int CoRegisterMessageFilter(
      IOleMessageFilter newFilter, out IOleMessageFilter oldFilter);

    /// <summary>
    /// Зарегистрировать фильтр
    /// </summary>
    public static void Register()
    {
      IOleMessageFilter newFilter = new OleMessageFilter();
      IOleMessageFilter oldFilter = null;
      // Message filters work only in a single-threaded apartment; on any other thread Register
      // throws instead of registering.
      if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
      {
        CoRegisterMessageFilter(newFilter, out oldFilter);
      }
      else
      {
        throw new COMException(
          "Unable to register message filter because the current thread apartment state is not STA.");
      }
    }
    /// <summary>
    /// Отменить регистрацию фильтра
    /// </summary>
    public static void Revoke()
    {
      IOleMessageFilter oldFilter = null;
      CoRegisterMessageFilter(null, out oldFilter);
    }

    int IOleMessageFilter.HandleInComingCall(int dwCallType, IntPtr
      hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo)
    {
      //Return the flag SERVERCALL_ISHANDLED.
      return 0;
    }

    int IOleMessageFilter.RetryRejectedCall(IntPtr hTaskCallee,
      int dwTickCount, int dwRejectType)
    {
      // Если отклонение потока связано с занятостью сервера, попробуйте
      // снова через 200 миллисекунд.
      // 2 = SERVERCALL_RETRYLATER
      if (dwRejectType == 2)
      {
        // A return of 100 or more tells COM to retry the rejected call after that many
        // milliseconds; -1 makes the call fail in the caller.
        return 200;
      }
      // Flag the client to cancel the call.
      return -1;
    }

    int IOleMessageFilter.MessagePending(IntPtr hTaskCallee,
      int dwTickCount, int dwPendingType)
    {
      // Return the flag PENDINGMSG_WAITDEFPROCESS.
      return 2;
    }
  }
}
