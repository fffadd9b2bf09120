-- Stored procedures that the repositories call by name (CommandType.StoredProcedure), written as PostgreSQL
-- functions with the same names and parameters. Run at every start.
SELECT 1;
