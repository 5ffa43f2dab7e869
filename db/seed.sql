-- One row per field type. recId is the id every pNums.FieldType name of that type carries (and
-- Enums/States/surfaceFieldType/eSurfaceControlType): 4 and 5 are the numeric types, 7 the date;
-- 1, 2, 10-14, 16, 18, 19, 21-24 and 27-29 hold no value of their own and are never grid-edited.
INSERT INTO `surfacefieldtype` (`recId`, `surfaceFieldType`, `isActive`) VALUES
(1, 'Tab', 1),
(2, 'Group', 1),
(3, 'Text', 1),
(4, 'Number', 1),
(5, 'Decimal', 1),
(6, 'Lookup', 1),
(7, 'Date', 1),
(8, 'Boolean', 1),
(9, 'Text Area', 1),
(10, 'Heading', 1),
(11, 'Child Grid', 1),
(12, 'Sub Heading', 1),
(13, 'Label', 1),
(14, 'Button', 1),
(15, 'Multi Select', 1),
(16, 'Content', 1),
(17, 'Radio', 1),
(18, 'File', 1),
(19, 'Image', 1),
(20, 'Check List', 1),
(21, 'Notes', 1),
(22, 'Hyperlink', 1),
(23, 'UI Control', 1),
(24, 'Composite', 1),
(25, 'Calculation', 1),
(26, 'Date Range', 1),
(27, 'Video', 1),
(28, 'Related Field', 1),
(29, 'Closed Section', 1),
(30, 'Upload', 1),
(31, 'Cascading Lookup', 1),
(32, 'Email', 1),
(33, 'Alphanumeric', 1),
(34, 'Percentage', 1),
(35, 'Phone Number', 1),
(36, 'Mobile Phone', 1),
(37, 'Formatted Diagnosis', 1),
(38, 'Multi Text', 1),
(39, 'Text List', 1),
(40, 'URL List', 1),
(41, 'Dependable List', 1),
(42, 'Radio Button List', 1),
(43, 'Multi Boolean', 1),
(44, 'Rich Editor', 1),
(45, 'Module', 1),
(46, 'Json', 1),
(47, 'Record', 1),
(48, 'Tree', 1),
(49, 'Grid', 1),
(50, 'Data Source Grid', 1),
(51, 'Parent Grid', 1),
(52, 'Child List', 1),
(53, 'Parent Hierarchy', 1),
(54, 'Parent Child Hierarchy', 1),
(55, 'HTML Text', 1),
(56, 'Alert', 1),
(57, 'Linked App', 1),
(58, 'At', 1),
(59, 'Map', 1),
(60, 'Log Divider', 1),
(61, 'Tick', 1),
(62, 'Cross', 1),
(63, 'Back To Start Screen', 1),
(64, 'Save And New', 1),
(65, 'Save And Back', 1),
(66, 'Check For Response', 1),
(67, 'Print Button', 1),
(68, 'Forgot Password Link', 1),
(69, 'Navigate Referral', 1);

-- The installation (its code switches customer behaviour) and the demo users: an administrator who may
-- open the designer, and a general user.
INSERT INTO `setup` (`recId`, `code`) VALUES (1, 'GLOB-1');
INSERT INTO `user` (`recId`, `name`, `userType`, `mimicUserType`) VALUES
(1, 'Ann Admin', 3, 0),
(2, 'Gary General', 1, 0);

-- Module 10 is the surface module: its control is the template every surface's control is built from.
INSERT INTO `module` (`recId`, `module`, `control`, `objectName`, `isActive`) VALUES
(10, 'Surface', 'surface/surface.ascx', 'surface', 1);

-- The canvases: the demo surface in its own control, and in the grid control.
INSERT INTO `canvas` (`recId`, `name`, `display`, `surfaceId`, `control`) VALUES
(1, 'demo', 'Demo records', 1, ''),
(2, 'demogrid', 'Demo records (grid)', 1, 'surface/surface_grid.ascx');

-- The demo surface: one tab holding a group of fields of the common types, a colour picklist, grid
-- options that allow every row action with totals, and three records.
INSERT INTO `surface` (`recId`, `name`, `surface`, `isActive`) VALUES (1, 'demo', 'Demo records', 1);
INSERT INTO `surfacelookupcategory` (`recId`, `lookupCategory`, `isActive`) VALUES (1, 'Colours', 1);
INSERT INTO `surfacelookup` (`recId`, `categoryId`, `display`, `isActive`) VALUES
(1, 1, 'Red', 1),
(2, 1, 'Green', 1),
(3, 1, 'Blue', 1);
INSERT INTO `surfacefield` (`recId`, `surfaceId`, `surfaceFieldName`, `surfaceFieldDisplay`, `surfaceFieldTypeId`, `sequence`, `parentId`, `isActive`, `isGrid`, `isFilter`, `required`, `lookupCategory`) VALUES
(1, 1, 'Details', 'Details', 1, 1, 0, 1, 0, 0, 0, 0),
(2, 1, 'DetailsGeneral', 'General', 2, 2, 1, 1, 0, 0, 0, 0),
(3, 1, 'FullName', 'Full name', 3, 3, 2, 1, 1, 0, 1, 0),
(4, 1, 'Age', 'Age', 4, 4, 2, 1, 1, 0, 0, 0),
(5, 1, 'Amount', 'Amount', 5, 5, 2, 1, 1, 0, 0, 0),
(6, 1, 'Colour', 'Colour', 6, 6, 2, 1, 1, 1, 0, 1),
(7, 1, 'BirthDate', 'Birth date', 7, 7, 2, 1, 1, 0, 0, 0),
(8, 1, 'Active', 'Active', 8, 8, 2, 1, 1, 0, 0, 0);
INSERT INTO `surfacegridoptions` (`recId`, `surfaceId`, `allowEdit`, `allowView`, `allowRemove`, `allowClone`, `allowFilter`, `showAggregate`, `surfaceGridEditTypeId`, `pagingCount`) VALUES
(1, 1, 1, 1, 1, 1, 1, 1, 1, 10);
INSERT INTO `surfacegridaggregate` (`recId`, `surfaceId`, `surfaceFieldId`) VALUES (1, 1, 5);
INSERT INTO `surfaceitem` (`recId`, `surfaceId`, `createdBy`, `dateCreated`, `isActive`) VALUES
(1, 1, 1, '2026-01-05 09:00:00', 1),
(2, 1, 1, '2026-02-10 10:30:00', 1),
(3, 1, 2, '2026-03-15 14:15:00', 1);
INSERT INTO `surfacefielddata` (`surfaceId`, `surfaceItemId`, `surfaceFieldID`, `surfaceFieldValueChar`, `surfaceFieldValueNum`, `surfaceFieldValueDecimal`, `surfaceFieldValueDate`, `surfaceFieldValueBool`, `surfaceFieldLookupID`) VALUES
(1, 1, 3, 'Alice Adams', 0, 0, '1900-01-01', 0, 0),
(1, 1, 4, '', 34, 0, '1900-01-01', 0, 0),
(1, 1, 5, '', 0, 120.50, '1900-01-01', 0, 0),
(1, 1, 6, '', 0, 0, '1900-01-01', 0, 1),
(1, 1, 7, '', 0, 0, '1992-04-17', 0, 0),
(1, 1, 8, '', 0, 0, '1900-01-01', 1, 0),
(1, 2, 3, 'Bongani Bhengu', 0, 0, '1900-01-01', 0, 0),
(1, 2, 4, '', 51, 0, '1900-01-01', 0, 0),
(1, 2, 5, '', 0, 80.25, '1900-01-01', 0, 0),
(1, 2, 6, '', 0, 0, '1900-01-01', 0, 2),
(1, 2, 7, '', 0, 0, '1975-11-02', 0, 0),
(1, 2, 8, '', 0, 0, '1900-01-01', 0, 0),
(1, 3, 3, 'Carla Cloete', 0, 0, '1900-01-01', 0, 0),
(1, 3, 4, '', 28, 0, '1900-01-01', 0, 0),
(1, 3, 5, '', 0, 40.00, '1900-01-01', 0, 0),
(1, 3, 6, '', 0, 0, '1900-01-01', 0, 1),
(1, 3, 7, '', 0, 0, '1998-07-23', 0, 0),
(1, 3, 8, '', 0, 0, '1900-01-01', 1, 0);
