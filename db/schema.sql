-- The record tables: one per record class in framework_business (the class name without its
-- leading 'o', lower-cased), one column per property, named as the property.

CREATE TABLE `surface` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `name` VARCHAR(255) NOT NULL DEFAULT '',
    `surface` VARCHAR(255) NOT NULL DEFAULT '',
    `isActive` TINYINT(1) NOT NULL DEFAULT 0,
    `columnCount` INT NOT NULL DEFAULT 0,
    `isComparable` TINYINT(1) NOT NULL DEFAULT 0,
    `isDefaultToForm` TINYINT(1) NOT NULL DEFAULT 0,
    `isPublished` TINYINT(1) NOT NULL DEFAULT 0,
    `linkUser` TINYINT(1) NOT NULL DEFAULT 0,
    `isWizzard` TINYINT(1) NOT NULL DEFAULT 0,
    `isModal` TINYINT(1) NOT NULL DEFAULT 0,
    `isDisableRequired` TINYINT(1) NOT NULL DEFAULT 0,
    `surfaceActionId` INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `surfacefield` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `surfaceId` INT NOT NULL DEFAULT 0,
    `surfaceFieldName` VARCHAR(255) NOT NULL DEFAULT '',
    `surfaceFieldDisplay` VARCHAR(255) NOT NULL DEFAULT '',
    `surfaceFieldTypeId` INT NOT NULL DEFAULT 0,
    `surfaceDateTypeId` INT NOT NULL DEFAULT 0,
    `sequence` INT NOT NULL DEFAULT 0,
    `parentId` INT NOT NULL DEFAULT 0,
    `isActive` TINYINT(1) NOT NULL DEFAULT 0,
    `isGrid` TINYINT(1) NOT NULL DEFAULT 0,
    `isFilter` TINYINT(1) NOT NULL DEFAULT 0,
    `isComparable` TINYINT(1) NOT NULL DEFAULT 0,
    `required` TINYINT(1) NOT NULL DEFAULT 0,
    `isAutoPostback` TINYINT(1) NOT NULL DEFAULT 0,
    `isHidden` TINYINT(1) NOT NULL DEFAULT 0,
    `isHiddenFromWizzard` TINYINT(1) NOT NULL DEFAULT 0,
    `isHiddenFromForm` TINYINT(1) NOT NULL DEFAULT 0,
    `isHiddenFromView` TINYINT(1) NOT NULL DEFAULT 0,
    `isReadOnly` TINYINT(1) NOT NULL DEFAULT 0,
    `isUnique` TINYINT(1) NOT NULL DEFAULT 0,
    `isControlled` TINYINT(1) NOT NULL DEFAULT 0,
    `defaultToCurrent` TINYINT(1) NOT NULL DEFAULT 0,
    `alternateView` TINYINT(1) NOT NULL DEFAULT 0,
    `enableBulkUpdate` TINYINT(1) NOT NULL DEFAULT 0,
    `length` INT NOT NULL DEFAULT 0,
    `placeholder` VARCHAR(255) NOT NULL DEFAULT '',
    `controlText` VARCHAR(255) NOT NULL DEFAULT '',
    `lookupCategory` INT NOT NULL DEFAULT 0,
    `relationalObject` VARCHAR(255) NOT NULL DEFAULT '',
    `relationalSurface` VARCHAR(255) NOT NULL DEFAULT '',
    `relationalFields` VARCHAR(255) NOT NULL DEFAULT '',
    `relationalValues` VARCHAR(255) NOT NULL DEFAULT '',
    `contentId` INT NOT NULL DEFAULT 0,
    `controlledValue` VARCHAR(255) NOT NULL DEFAULT '',
    `actionType` INT NOT NULL DEFAULT 0,
    `action` INT NOT NULL DEFAULT 0,
    `actionSource` INT NOT NULL DEFAULT 0,
    `actionValue` VARCHAR(255) NOT NULL DEFAULT '',
    `accessLevel` INT NOT NULL DEFAULT 0,
    KEY `ix_surfacefield_surface` (`surfaceId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `surfacefielddata` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `surfaceId` INT NOT NULL DEFAULT 0,
    `surfaceItemId` INT NOT NULL DEFAULT 0,
    `surfaceFieldID` INT NOT NULL DEFAULT 0,
    `surfaceFieldValueChar` LONGTEXT NOT NULL DEFAULT '',
    `surfaceFieldValueNum` INT NOT NULL DEFAULT 0,
    `surfaceFieldValueDecimal` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `surfaceFieldValueDate` DATETIME NOT NULL DEFAULT '1900-01-01',
    `surfaceFieldValueBool` TINYINT(1) NOT NULL DEFAULT 0,
    `surfaceFieldLookupID` INT NOT NULL DEFAULT 0,
    KEY `ix_surfacefielddata_item` (`surfaceItemId`, `surfaceFieldID`),
    KEY `ix_surfacefielddata_field` (`surfaceFieldID`, `surfaceFieldValueNum`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `surfaceitem` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `surfaceId` INT NOT NULL DEFAULT 0,
    `createdBy` INT NOT NULL DEFAULT 0,
    `updatedBy` INT NOT NULL DEFAULT 0,
    `dateCreated` DATETIME NOT NULL DEFAULT '1900-01-01',
    `dateUpdated` DATETIME NOT NULL DEFAULT '1900-01-01',
    `isActive` TINYINT(1) NOT NULL DEFAULT 0,
    `isDeleted` TINYINT(1) NOT NULL DEFAULT 0,
    `isWizardCompleted` TINYINT(1) NOT NULL DEFAULT 0,
    `lastTabCompleted` INT NOT NULL DEFAULT 0,
    `userLink` INT NOT NULL DEFAULT 0,
    KEY `ix_surfaceitem_surface` (`surfaceId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `surfacegridoptions` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `surfaceId` INT NOT NULL DEFAULT 0,
    `allowEdit` TINYINT(1) NOT NULL DEFAULT 0,
    `allowView` TINYINT(1) NOT NULL DEFAULT 0,
    `allowRemove` TINYINT(1) NOT NULL DEFAULT 0,
    `allowClone` TINYINT(1) NOT NULL DEFAULT 0,
    `allowFilter` TINYINT(1) NOT NULL DEFAULT 0,
    `showWizardStatus` TINYINT(1) NOT NULL DEFAULT 0,
    `showAggregate` TINYINT(1) NOT NULL DEFAULT 0,
    `isTabbed` TINYINT(1) NOT NULL DEFAULT 0,
    `editAccessType` INT NOT NULL DEFAULT 0,
    `viewAccessType` INT NOT NULL DEFAULT 0,
    `removeAccessType` INT NOT NULL DEFAULT 0,
    `cloneAccessType` INT NOT NULL DEFAULT 0,
    `addAccessType` INT NOT NULL DEFAULT 0,
    `surfaceGridEditTypeId` INT NOT NULL DEFAULT 0,
    `pagingCount` INT NOT NULL DEFAULT 0,
    `defaultSort` VARCHAR(255) NOT NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `surfacegridaggregate` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `surfaceId` INT NOT NULL DEFAULT 0,
    `surfaceFieldId` INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `surfaceaction` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `actionType` INT NOT NULL DEFAULT 0,
    `action` VARCHAR(255) NOT NULL DEFAULT '',
    `isActive` TINYINT(1) NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `surfaceactiontype` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `actionType` VARCHAR(255) NOT NULL DEFAULT '',
    `isActive` TINYINT(1) NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `surfacefieldtype` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `surfaceFieldType` VARCHAR(255) NOT NULL DEFAULT '',
    `isActive` TINYINT(1) NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `surfacelookup` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `categoryId` INT NOT NULL DEFAULT 0,
    `display` VARCHAR(255) NOT NULL DEFAULT '',
    `customCode` VARCHAR(255) NOT NULL DEFAULT '',
    `isActive` TINYINT(1) NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `surfacelookupcategory` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `lookupCategory` VARCHAR(255) NOT NULL DEFAULT '',
    `isActive` TINYINT(1) NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `surfaceitemcode` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `userId` INT NOT NULL DEFAULT 0,
    `status` VARCHAR(255) NOT NULL DEFAULT '',
    `lastUsed` INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `module` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `module` VARCHAR(255) NOT NULL DEFAULT '',
    `control` VARCHAR(255) NOT NULL DEFAULT '',
    `objectName` VARCHAR(255) NOT NULL DEFAULT '',
    `isActive` TINYINT(1) NOT NULL DEFAULT 0,
    `isPicklist` TINYINT(1) NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `note` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `moduleId` INT NOT NULL DEFAULT 0,
    `typeId` INT NOT NULL DEFAULT 0,
    `entityId` INT NOT NULL DEFAULT 0,
    `userIdSaved` INT NOT NULL DEFAULT 0,
    `title` VARCHAR(255) NOT NULL DEFAULT '',
    `caption` LONGTEXT NOT NULL DEFAULT '',
    `fieldName` VARCHAR(255) NOT NULL DEFAULT '',
    `customValue` VARCHAR(255) NOT NULL DEFAULT '',
    `dateSaved` DATETIME NOT NULL DEFAULT '1900-01-01',
    `isActive` TINYINT(1) NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `notetype` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `customItem` VARCHAR(255) NOT NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `attachment` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `moduleId` INT NOT NULL DEFAULT 0,
    `entityId` INT NOT NULL DEFAULT 0,
    `typeId` INT NOT NULL DEFAULT 0,
    `fieldName` VARCHAR(255) NOT NULL DEFAULT '',
    `folderName` VARCHAR(255) NOT NULL DEFAULT '',
    `fileName` VARCHAR(255) NOT NULL DEFAULT '',
    `display` VARCHAR(255) NOT NULL DEFAULT '',
    `sourcePath` VARCHAR(255) NOT NULL DEFAULT '',
    `isActive` TINYINT(1) NOT NULL DEFAULT 0,
    `userIdSaved` INT NOT NULL DEFAULT 0,
    `userIdUpdated` INT NOT NULL DEFAULT 0,
    `dateSaved` DATETIME NOT NULL DEFAULT '1900-01-01',
    `dateUpdated` DATETIME NOT NULL DEFAULT '1900-01-01'
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `content` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `title` VARCHAR(255) NOT NULL DEFAULT '',
    `contentHTML` LONGTEXT NOT NULL DEFAULT '',
    `isActive` TINYINT(1) NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `canvas` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `name` VARCHAR(255) NOT NULL DEFAULT '',
    `display` VARCHAR(255) NOT NULL DEFAULT '',
    `surfaceId` INT NOT NULL DEFAULT 0,
    `control` VARCHAR(255) NOT NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `composite` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `composite` VARCHAR(255) NOT NULL DEFAULT '',
    `canvasId` INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `imagemap` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `surfaceItemId` INT NOT NULL DEFAULT 0,
    `isActive` TINYINT(1) NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `medicalscheme` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `code` VARCHAR(255) NOT NULL DEFAULT '',
    `name` VARCHAR(255) NOT NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `medicalpatientvisitlog` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `surfaceItemId` INT NOT NULL DEFAULT 0,
    `signInDate` DATETIME NOT NULL DEFAULT '1900-01-01',
    `signOutDate` DATETIME NOT NULL DEFAULT '1900-01-01'
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `medicalpatientdiagnosis` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `surfaceItemId` INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `medicalpatientprocedurebooking` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `surfaceItemId` INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `medicalpatientcomplaints` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `surfaceItemId` INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `user` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `name` VARCHAR(255) NOT NULL DEFAULT '',
    `userType` INT NOT NULL DEFAULT 0,
    `mimicUserType` INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `vusershared` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `name` VARCHAR(255) NOT NULL DEFAULT '',
    `userDisplay` VARCHAR(255) NOT NULL DEFAULT '',
    `email` VARCHAR(255) NOT NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `setup` (
    `recId` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `code` VARCHAR(255) NOT NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The data layer's view and stored procedures (MariaDB). Load after the tables.

-- Each stored value as the text a grid shows: the lookup's display, else the text,
-- else the date (yyyy/MM/dd, which parses and sorts), else the decimal or number,
-- else '1' for a ticked box; NULL when nothing is set. The pivots read this view
-- so that every grid and child list renders a value the same way.
CREATE OR REPLACE VIEW `vsurfacefieldtext` AS
SELECT d.surfaceItemId, d.surfaceFieldID,
    CASE
        WHEN d.surfaceFieldLookupID > 0 THEN COALESCE(l.display, '')
        WHEN d.surfaceFieldValueChar <> '' THEN d.surfaceFieldValueChar
        WHEN d.surfaceFieldValueDate > '1900-01-01' THEN DATE_FORMAT(d.surfaceFieldValueDate, IF(TIME(d.surfaceFieldValueDate) = '00:00:00', '%Y/%m/%d', '%Y/%m/%d %H:%i'))
        WHEN d.surfaceFieldValueDecimal <> 0 THEN TRIM(TRAILING '.' FROM TRIM(TRAILING '0' FROM CAST(d.surfaceFieldValueDecimal AS CHAR)))
        WHEN d.surfaceFieldValueNum <> 0 THEN CAST(d.surfaceFieldValueNum AS CHAR)
        WHEN d.surfaceFieldValueBool THEN '1'
    END AS fieldText
FROM `surfacefielddata` d
LEFT JOIN `surfacelookup` l ON l.recId = d.surfaceFieldLookupID;

DELIMITER $$

-- The items of child surface SurfaceID whose field ParentSurfaceItemId holds the parent
-- item's id (0 or NULL: every item of the surface), newest first, at most RowLimit
-- (0 or NULL: all). One row per item: itemID first, the item's own columns, then one
-- text column per field of the surface, named after the field. Types 4 and 5 are
-- numeric, so a missing value reads '0' there and '' elsewhere.
DROP PROCEDURE IF EXISTS sp_GetChildSurfaceData$$
CREATE PROCEDURE sp_GetChildSurfaceData(IN SurfaceID INT, IN ParentSurfaceItemId INT, IN RowLimit INT)
BEGIN
    DECLARE fieldColumns LONGTEXT;

    SELECT GROUP_CONCAT(CONCAT(', COALESCE(MAX(IF(v.surfaceFieldID = ', f.recId, ', v.fieldText, NULL)), ',
            IF(f.surfaceFieldTypeId IN (4, 5), '''0''', ''''''), ') AS `', REPLACE(f.surfaceFieldName, '`', '``'), '`')
            ORDER BY f.sequence, f.recId SEPARATOR '')
        INTO fieldColumns
        FROM `surfacefield` f
        WHERE f.surfaceId = SurfaceID;

    SET @childSql = CONCAT(
        'SELECT i.recId AS itemID, i.surfaceId, i.createdBy, i.dateCreated, i.dateUpdated, i.isWizardCompleted, i.userLink',
        IFNULL(fieldColumns, ''),
        ' FROM `surfaceitem` i LEFT JOIN `vsurfacefieldtext` v ON v.surfaceItemId = i.recId',
        ' WHERE i.surfaceId = ? AND i.isDeleted = 0',
        ' AND (? = 0 OR EXISTS (SELECT 1 FROM `surfacefielddata` p JOIN `surfacefield` pf ON pf.recId = p.surfaceFieldID',
        ' WHERE p.surfaceItemId = i.recId AND pf.surfaceFieldName = ''ParentSurfaceItemId'' AND p.surfaceFieldValueNum = ?))',
        ' GROUP BY i.recId ORDER BY i.recId DESC LIMIT ?');
    SET @childSurfaceId = SurfaceID;
    SET @childParentId = IFNULL(ParentSurfaceItemId, 0);
    SET @childLimit = IF(IFNULL(RowLimit, 0) > 0, RowLimit, 2147483647);

    PREPARE childStatement FROM @childSql;
    EXECUTE childStatement USING @childSurfaceId, @childParentId, @childParentId, @childLimit;
    DEALLOCATE PREPARE childStatement;
END$$

-- Fed to controlled child fields, which show the same rows in the same shape; nothing
-- in the callers asks for more than that.
DROP PROCEDURE IF EXISTS sp_GetChildSurfaceDataSummarized$$
CREATE PROCEDURE sp_GetChildSurfaceDataSummarized(IN SurfaceID INT, IN ParentSurfaceItemId INT, IN RowLimit INT)
BEGIN
    CALL sp_GetChildSurfaceData(SurfaceID, ParentSurfaceItemId, RowLimit);
END$$

-- The user's exam-number codes still in use (status 'Active'); no rows means none are left.
-- A code only records the number last used, so its status is what retires it.
DROP PROCEDURE IF EXISTS sp_GetNextSurfaceItemCodeByUserId$$
CREATE PROCEDURE sp_GetNextSurfaceItemCodeByUserId(IN userId INT)
BEGIN
    SELECT c.* FROM `surfaceitemcode` c WHERE c.userId = userId AND c.status = 'Active' ORDER BY c.recId;
END$$

DELIMITER ;
