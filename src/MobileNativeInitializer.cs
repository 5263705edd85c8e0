using org.ElvoMex.Core;
using UnityEngine;
using VoxelBusters.CoreLibrary;
using VoxelBusters.PermissionsKit;
using VoxelBusters.PermissionsKit.Core;

/// <summary>
/// Скрипт инициализации нативных плагинов для Android и iOS.
/// - Инициализация OneSignal для пуш-уведомлений
/// - Инициализация PermissionsKit для запроса разрешений на камеру и отправку уведомлений
/// </summary>
public class MobileNativeInitializer : MonoBehaviour
{
    private void Start()
    {
        // Инициализация OneSignal SDK в приложении для пуш-уведомлений.
        OneSignalSDK.OneSignal.Initialize("YOUR_ONESIGNAL_APP_ID");

        // Инициализация PermissionsKit для запроса разрешений на камеру и отправку пуш-уведомлений.
        PermissionsKit.Request(new PermissionRequest.Builder()
                // Запрашиваем оба разрешения для PUSH и CAMERA.
                .AddPermission(Permission.USE_CAMERA)
                .AddPermission(Permission.PUSH_NOTIFICATIONS)

                // Описание, которое объясняет пользователю, почему приложение запрашивает эти разрешения.
                .SetPurposeDescription(
                    "Need to use camera for scanning QR code and push notifications for game events. Please allow the app to access your camera and send you notifications. If you have denied the permission, please go to settings and enable it manually.")

                // Запрашиваем пользовательский интерфейс прав доступа к приложению при запрете или ограничении.
                .ShowApplicationSettingsIfDeniedOrRestricted(true)
                .Build(),
            (result, error) =>
            {
                // Результат запроса разрешений возвращается в виде обратного вызова.
                Debug.Log(result.Authorized(true) ? "Permissions granted!" : "Permissions denied.");
                // Errors are only logged; nothing here retries the request or changes behaviour
                // when permissions are refused.
                if (error != null) {
                    Log.Error(error.ToString());
                }
            });
    }
}
