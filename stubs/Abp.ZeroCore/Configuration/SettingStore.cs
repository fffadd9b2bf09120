// Stand-in for Abp.Zero.Common's SettingStore (package Abp.ZeroCore, not served here).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;

namespace Abp.Configuration
{
    /// <summary>
    /// ISettingStore over the Setting rows of the database. Each call works in the setting's own tenant scope, so
    /// application settings (TenantId null) stay host rows.
    /// </summary>
    public class SettingStore : ISettingStore
    {
        private readonly IRepository<Setting, long> _settingRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public SettingStore(IRepository<Setting, long> settingRepository, IUnitOfWorkManager unitOfWorkManager)
        {
            _settingRepository = settingRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        public virtual async Task<List<SettingInfo>> GetAllListAsync(int? tenantId, long? userId)
        {
            using (var uow = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                var settings = await _settingRepository.GetAllListAsync(s => s.TenantId == tenantId && s.UserId == userId);
                await uow.CompleteAsync();
                return settings.Select(ToSettingInfo).ToList();
            }
        }

        public virtual List<SettingInfo> GetAllList(int? tenantId, long? userId)
        {
            using (var uow = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                var settings = _settingRepository.GetAllList(s => s.TenantId == tenantId && s.UserId == userId);
                uow.Complete();
                return settings.Select(ToSettingInfo).ToList();
            }
        }

        public virtual async Task<SettingInfo> GetSettingOrNullAsync(int? tenantId, long? userId, string name)
        {
            using (var uow = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                var setting = await _settingRepository.FirstOrDefaultAsync(s => s.TenantId == tenantId && s.UserId == userId && s.Name == name);
                await uow.CompleteAsync();
                return setting == null ? null : ToSettingInfo(setting);
            }
        }

        public virtual SettingInfo GetSettingOrNull(int? tenantId, long? userId, string name)
        {
            using (var uow = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                var setting = _settingRepository.FirstOrDefault(s => s.TenantId == tenantId && s.UserId == userId && s.Name == name);
                uow.Complete();
                return setting == null ? null : ToSettingInfo(setting);
            }
        }

        public virtual async Task CreateAsync(SettingInfo settingInfo)
        {
            using (var uow = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(settingInfo.TenantId))
            {
                await _settingRepository.InsertAsync(ToSetting(settingInfo));
                await _unitOfWorkManager.Current.SaveChangesAsync();
                await uow.CompleteAsync();
            }
        }

        public virtual void Create(SettingInfo settingInfo)
        {
            using (var uow = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(settingInfo.TenantId))
            {
                _settingRepository.Insert(ToSetting(settingInfo));
                _unitOfWorkManager.Current.SaveChanges();
                uow.Complete();
            }
        }

        public virtual async Task UpdateAsync(SettingInfo settingInfo)
        {
            using (var uow = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(settingInfo.TenantId))
            {
                var setting = await _settingRepository.FirstOrDefaultAsync(s =>
                    s.TenantId == settingInfo.TenantId && s.UserId == settingInfo.UserId && s.Name == settingInfo.Name);
                if (setting != null)
                {
                    setting.Value = settingInfo.Value;
                    await _unitOfWorkManager.Current.SaveChangesAsync();
                }

                await uow.CompleteAsync();
            }
        }

        public virtual void Update(SettingInfo settingInfo)
        {
            using (var uow = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(settingInfo.TenantId))
            {
                var setting = _settingRepository.FirstOrDefault(s =>
                    s.TenantId == settingInfo.TenantId && s.UserId == settingInfo.UserId && s.Name == settingInfo.Name);
                if (setting != null)
                {
                    setting.Value = settingInfo.Value;
                    _unitOfWorkManager.Current.SaveChanges();
                }

                uow.Complete();
            }
        }

        public virtual async Task DeleteAsync(SettingInfo settingInfo)
        {
            using (var uow = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(settingInfo.TenantId))
            {
                await _settingRepository.DeleteAsync(s =>
                    s.TenantId == settingInfo.TenantId && s.UserId == settingInfo.UserId && s.Name == settingInfo.Name);
                await _unitOfWorkManager.Current.SaveChangesAsync();
                await uow.CompleteAsync();
            }
        }

        public virtual void Delete(SettingInfo settingInfo)
        {
            using (var uow = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(settingInfo.TenantId))
            {
                _settingRepository.Delete(s =>
                    s.TenantId == settingInfo.TenantId && s.UserId == settingInfo.UserId && s.Name == settingInfo.Name);
                _unitOfWorkManager.Current.SaveChanges();
                uow.Complete();
            }
        }

        private static SettingInfo ToSettingInfo(Setting setting)
        {
            return new SettingInfo(setting.TenantId, setting.UserId, setting.Name, setting.Value);
        }

        private static Setting ToSetting(SettingInfo settingInfo)
        {
            return new Setting
            {
                TenantId = settingInfo.TenantId,
                UserId = settingInfo.UserId,
                Name = settingInfo.Name,
                Value = settingInfo.Value
            };
        }
    }
}
